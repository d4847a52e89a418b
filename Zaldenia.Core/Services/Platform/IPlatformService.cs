/*
 * Platform services: the device language code, opening app settings, and building HTML from a
 * resource file with a title and content, with extra key-value items, or with the items alone.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zaldenia.Core.DAL.Data;

namespace Zaldenia.Core.Services.Platform
{
    public interface IPlatformService
    {
        string GetDeviceLanguageCode();
        Task OpenAppSettings();

        string GenerateHtml(string resourceFile, string title, string content);
        string GenerateHtml(string resourceFile, string title, string content, Dictionary<string, string> items);
        string GenerateHtml(string resourceFile, Dictionary<string, string> items);
    }
}
