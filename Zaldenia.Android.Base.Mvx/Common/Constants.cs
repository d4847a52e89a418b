namespace Zaldenia.Android.Base.Mvx.Common;

/// <summary>
/// Names of the three flyout containers, plus the request code matched in the image picker
/// callback.
/// </summary>
public static class Constants
{
    /// <summary>
    /// Flyout Left Container
    /// </summary>
    public const string FLYOUT_LEFT_VIEW = "flyout_left_view";

    /// <summary>
    /// Flyout Main Container
    /// </summary>
    public const string FLYOUT_MAIN_VIEW = "flyout_main_view";

    /// <summary>
    /// Flyout Right Container
    /// </summary>
    public const string FLYOUT_RIGHT_VIEW = "flyout_right_view";

    /// <summary>
    /// For image picker callback
    /// </summary>
    public static int IMAGEPICKER = 0x0064;
}
