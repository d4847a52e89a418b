/*
 * Poi filter item with a null base filter function; writing Active notifies a callback with this
 * item, which SetActiveWithoutOnAction bypasses.
 */
using Zaldenia.Talralin.Core.ViewModels;
using Zaldenia.Talralin.Server.Shared.BL;

namespace Zaldenia.Talralin.Core.BL.Helpers;

public class PoiFilterHelper : FilterItemHelper<Poi>
{
    private Action<PoiFilterHelper> OnActive { get; }

    public PoiFilterHelper(
        AppViewModel parentViewModel, 
        string id, 
        string title,
        Action<PoiFilterHelper> onActive) : base(parentViewModel, id, title, null)
    {
        OnActive = onActive;
    }

    public void SetActiveWithoutOnAction(bool value)
    {
        base.Active = value;
    }
    
    public override bool Active
    {
        get => base.Active;
        set
        {
            base.Active = value;
            // Runs after the base store, so the callback reads the new value.
            OnActive?.Invoke(this);
        }
    }
}
