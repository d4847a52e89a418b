/*
 * Provides a base for custom snackbar content. Setting Data passes a SnackbarData bundle to the
 * subclass's SetData.
 */
using Android.Content;
using Android.Widget;
using Zaldenia.Core.Commands;

namespace Zaldenia.Android.Base.Mvx.Snackbar;

public abstract class BaseSnackbarLayout : LinearLayout
{
    protected BaseSnackbarLayout(Context context) : base(context)
    {
        // Init runs from the base constructor, so it executes before any subclass constructor
        // body.
        Init(context);
    }

    protected abstract void Init(Context context);

    protected abstract void SetData(SnackbarData data);

    public SnackbarData Data { set => SetData(value); }

}

/// <summary>
/// SnackBar is fixed at construction, while the other fields can be reassigned.
/// </summary>
public class SnackbarData(string message, ZaldeniaCommand command, object customType, Google.Android.Material.Snackbar.Snackbar snackBar)
{
    public string Message { get; set; } = message;

    public ZaldeniaCommand Command { get; set; } = command;

    public object CustomType { get; set; } = customType;

    public Google.Android.Material.Snackbar.Snackbar SnackBar { get; } = snackBar;
}
