using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zaldenia.Core.BL.Contracts;

namespace Zaldenia.Core.ViewModels.Contracts
{
    /// <summary>A view model whose sections ViewModel creates when it loads.</summary>
    public interface ISectionViewModel
    {
        /// <summary>
        /// Decides whether sections are built before the load task starts or after it ends.
        /// </summary>
        SectionsLoadPosition SectionsLoadPosition { get; }
        ObservableCollection<IListItem> Sections { get; set; }
        IEnumerable<IListItem> CreateSections();
    }
}
