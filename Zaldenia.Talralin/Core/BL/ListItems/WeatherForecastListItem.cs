/*
 * Turns a caller's width into weather service requests: a map sized (width, 300) and a
 * current-location forecast sized (width, 82), both returned as strings.
 */
using System.Threading.Tasks;
using Zaldenia.Core.BL.List;
using Zaldenia.Talralin.Core.Services;
using MvvmCross;

namespace Zaldenia.Talralin.Core.BL.ListItems;

public class WeatherForecastListItem : BaseListItem
{
    public async Task<string> RadarUrl(float width)
    {
        return await WeatherService.GetMap(new WeatherHtmlSize(width, 300));
    }

    public Task<string> GraphUrl(float width)
    {
        return WeatherService.GetForecastByCurrentLocation(new WeatherHtmlSize(width, 82));
    }

    /// <summary>
    /// Looked up from the MvvmCross container on each access, not cached.
    /// </summary>
    private WeatherService WeatherService => Mvx.IoCProvider.Resolve<WeatherService>();
}
