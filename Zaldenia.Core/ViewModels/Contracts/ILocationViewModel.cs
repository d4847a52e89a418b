using System.Threading.Tasks;
using Zaldenia.Core.BL;
using Zaldenia.Core.Common.Contracts;

namespace Zaldenia.Core.ViewModels.Contracts
{
    /// <summary>A view model that receives the GPS fixes it asked for.</summary>
    public interface ILocationViewModel : IViewModel
    {
        /// <summary>
        /// Called with each fix; the returned task lets the caller await the update.
        /// </summary>
        Task UpdateLocation(Location location);
    }
}
