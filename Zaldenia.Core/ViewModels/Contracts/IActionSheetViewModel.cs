namespace Zaldenia.Core.ViewModels.Contracts
{
    /// <summary>The view model of an action sheet the platform shows.</summary>
    public interface IActionSheetViewModel
    {
    }
}
