using Zaldenia.Core;

namespace Zaldenia.Talralin.Core.Common;

/// <summary>
/// TrackError does nothing while the AppCenter module is not loaded.
/// </summary>
public static class Utils
{
    /// <summary>Hands the error to the loaded error tracking (AppCenter).</summary>
    public static void TrackError(Exception exception) => Modules.AppCenter?.TrackError(exception);
}
