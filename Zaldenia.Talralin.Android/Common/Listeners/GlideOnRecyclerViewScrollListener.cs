using AndroidX.RecyclerView.Widget;
using Zaldenia.Android.Utils;

namespace Zaldenia.Talralin.Android.Common.Listeners;

/// <summary>Hands on how far a list has scrolled (its vertical offset in pixels) each time it scrolls.</summary>
public class GlideOnRecyclerViewScrollListener(Action<float> onScroll, GlideUtils.ImageLoadingScrollConfiguration configuration) : RecyclerView.OnScrollListener
{
    public GlideUtils.ImageLoadingScrollConfiguration Configuration { get; } = configuration;

    /// <summary>
    /// dx and dy are ignored; the total offset is reported, not the change per scroll.
    /// </summary>
    public override void OnScrolled(RecyclerView recyclerView, int dx, int dy) => onScroll(recyclerView.ComputeVerticalScrollOffset());
}
