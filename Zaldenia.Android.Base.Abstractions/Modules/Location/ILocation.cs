/*
 * Declares a location module whose initialize, start and stop operations each report success
 * asynchronously.
 */
using System.Threading.Tasks;
using Zaldenia.Core;

namespace Zaldenia.Android.Base.Abstractions.Modules.Location
{
    public interface ILocation : IModule
    {
        Task<bool> Initialize();

        Task<bool> StartLocation();

        Task<bool> StopLocation();
    }
}
