namespace Zaldenia.Talralin.Core.BinderSetters;

/// <summary>Names of the bindable properties of the app's views.</summary>
public static class ViewBinder
{
    /// <summary>
    /// Bindings look these up by string, so each must match the view's property name exactly.
    /// </summary>
    public const string DataContextProperty = "DataContext";
    public const string FooterCommandsProperty = "FooterCommands";
    public const string TextProperty = "Text";
}
