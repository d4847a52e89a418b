/*
 * Asynchronous contract to register, unregister and update platform notifications, each completing
 * with a bool result.
 */
using Zaldenia.Core.Common.Contracts;
using Zaldenia.Core.BL.Contracts;
using System.Threading.Tasks;

namespace Zaldenia.Core.Controllers.Contracts
{
    public interface IPlatformNotificationController
    {
        Task<bool> RegisterNotifications();
        Task<bool> UnRegisterNotifications();
        Task<bool> UpdateNotifications();
    }
}
