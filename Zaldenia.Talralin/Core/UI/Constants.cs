/*
 * Shared UI values for the app: colours built from "#RRGGBB" hex strings, font asset names,
 * drawable names and sizes.
 */
using Zaldenia.Core.UI;

namespace Zaldenia.Talralin.Core.UI;

/// <summary>
/// Each colour is a ZaldeniaColor made once, when the class is first used, and the same instance is
/// returned on every read.
/// </summary>
public static class Colors
{
    public static ZaldeniaColor Text { get; } = new("#1F2933");
    public static ZaldeniaColor White { get; } = new("#FFFFFF");
    public static ZaldeniaColor Border { get; } = new("#D9DEE3");
    public static ZaldeniaColor Grey { get; } = new("#8A94A0");
    public static ZaldeniaColor Black { get; } = new("#000000");
    public static ZaldeniaColor Background { get; } = new("#F4F6F8");
}

/// <summary>Font assets of the app, by file name without ".ttf".</summary>
public static class Fonts
{
    public const string PrimaryFont = "DejaVuSans";
    public const string PrimaryFontBold = "DejaVuSans-Bold";
    /// <summary>
    /// Uses the same asset as PrimaryFontBold, so text in the black weight shows as bold.
    /// </summary>
    public const string PrimaryFontBlack = "DejaVuSans-Bold";
}

/// <summary>Drawables of the app, by resource name.</summary>
public static class Images
{
    public static ZaldeniaImage IconCloseDialog { get; } = new("icon_close_dialog");
    public static ZaldeniaImage IconParticipateWaitingListRounded { get; } = new("icon_participate_waiting_list_rounded");
    public static ZaldeniaImage IconParticipateNoRounded { get; } = new("icon_participate_no_rounded");
}

/// <summary>Sizes in pixels, text sizes in sp.</summary>
public static class Dimensions
{
    /// <summary>
    /// The general padding is 24, while Padding16 gives the smaller 16 where a tighter spacing is
    /// used.
    /// </summary>
    public const int Padding = 24;
    public const int Padding16 = 16;
    public const int IconSize = 48;
    public const int CornerRadius = 12;
    public const int FontTitleSize = 20;
    public const int FontHeaderSize = 24;
}
