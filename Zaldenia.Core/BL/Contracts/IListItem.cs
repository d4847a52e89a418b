/*
 * List items are known by a string Id; a section is an item that holds its own observable list of
 * items.
 */
using System.Collections.ObjectModel;

namespace Zaldenia.Core.BL.Contracts
{
    public interface IListItem
    {
        string Id { get; }
    }

    public interface IListSection : IListItem
    {
        ObservableCollection<IListItem> ListItems { get; set; }
    }
}
