/*
 * Provides Android implementations of device language lookup, opening this app's system settings
 * page, and building HTML from embedded resource templates. The GenerateHtml overloads funnel into
 * the dictionary form, which fills [#KEY#] placeholders from items, then applies the
 * Android-specific replacements and finally Utils.CleanTags. The public members are virtual and
 * delegate to private platform helpers.
 */
using Android.App;
using Android.Content;
using Zaldenia.Core.Common;
using System.Threading.Tasks;
using System.Linq;

namespace Zaldenia.Core.Services.Platform
{
    public class PlatformService : IPlatformService
    {
        private string GetPlatformDeviceLanguageCode() => Java.Util.Locale.Default.Language;

        private Task OpenPlatformAppSettings()
        {
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity.StartActivity(new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + Application.Context.PackageName)));
            return Task.CompletedTask;
        }

        private string GeneratePlatformHtml(string html)
        {
            // Runs after item substitution, so an item keyed padding, fontpath or fontext takes
            // precedence and these only fill placeholders left over. The later steps also strip an
            // empty main-title heading and one inline style string.
            html = html.Replace("[#PADDING#]", 0.ToString());
            html = html.Replace("color: rgb(0, 0, 0); font-family: &quot;Open Sans&quot;, Arial, sans-serif; font-size: 14px;", "");
            html = html.Replace("[#FONTPATH#]", "file:///android_asset/");
            html = html.Replace("[#FONTEXT#]", ".ttf");
            html = html.Replace("<h1 class=\"main-title\"></h1>", "");
            return html;
        }

        public virtual string GetDeviceLanguageCode() => GetPlatformDeviceLanguageCode();

        public virtual Task OpenAppSettings() => OpenPlatformAppSettings();

        public virtual string GenerateHtml(string resourceFile, string title, string content) => GenerateHtml(resourceFile, new Dictionary<string, string>() { { nameof(title).ToLower(), title }, { nameof(content).ToLower(), content } });

        /// <summary>
        /// Writes title and content into the caller's dictionary, overwriting any existing entries
        /// with those keys.
        /// </summary>
        public virtual string GenerateHtml(string resourceFile, string title, string content, Dictionary<string, string> items)
        {
            items[nameof(title).ToLower()] = title;
            items[nameof(content).ToLower()] = content;
            return GenerateHtml(resourceFile, items);
        }

        public virtual string GenerateHtml(string resourceFile, Dictionary<string, string> items)
        {
            var html = resourceFile.GetEmbeddedResource(Modules.CoreAssembly.FullName);
            // A missing or empty resource is returned as it is, with no substitution.
            if (string.IsNullOrEmpty(html)) return html;
            // Keys are upper-cased inside the markers, so item "title" with "Help" replaces
            // [#TITLE#]. Items with null or empty values are skipped, which leaves their
            // placeholders for the platform step.
            html = items.Where(item => !string.IsNullOrEmpty(item.Value)).Aggregate(html, (current, item) => current.Replace("[#" + item.Key.ToUpper() + "#]", item.Value));
            html = GeneratePlatformHtml(html);
            html = Utils.CleanTags(html);
            return html;
        }
    }
}
