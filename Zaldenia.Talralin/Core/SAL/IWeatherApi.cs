/*
 * Fetches weather, including precipitation, for one address.
 */
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Core.SAL;

public interface IWeatherApi
{
    Task<WeatherWithPrecipitation> FetchWeather(Address address);
}
