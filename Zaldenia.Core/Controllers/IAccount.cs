/*
 * User account: display name, notification flag, language code and whether the device language is
 * ignored.
 */
using Zaldenia.Core.BL;
using Zaldenia.Core.BL.List;

namespace Zaldenia.Core.Controllers
{
    public interface IAccount
    {
        string DisplayName { get; }

        bool NotificationsEnabled { get; set; }

        string LanguageCode { get; set; }
        bool IgnoreDeviceLanguage { get; set; }
    }
}
