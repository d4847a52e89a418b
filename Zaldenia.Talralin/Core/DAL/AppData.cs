using MvvmCross;
using Zaldenia.Core.Services.Platform;

namespace Zaldenia.Talralin.Core.DAL;

/// <summary>The app's own resources.</summary>
public class AppData
{
    /// <summary>The app's embedded HTML template filled with the title and the content.</summary>
    public string GenerateHtml(object sender, string resourceFile, string title, string content) =>
        Mvx.IoCProvider.Resolve<IPlatformService>().GenerateHtml(resourceFile, title, content);
}
