namespace Zaldenia.Core.ViewModels.Contracts
{
    /// <summary>A view model that shows one item, read from its CurrentItem property.</summary>
    public interface IDetailViewModel
    {
    }
}
