using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.BL.List;
using Zaldenia.Core.Commands;

namespace Zaldenia.Talralin.Core.ViewModels;

/// <summary>A dialog that lists items: texts, and menu items that close it and run their command with their parameter.</summary>
public class ActionDialogViewModel : AppViewModel
{
    public ActionDialogViewModel(string title, IListItem[] items)
    {
        Title = title;
        Items = items;
        // A parameter that is not a MenuItem throws InvalidCastException.
        C_Select = new ZaldeniaCommand(p => Select((MenuItem)p));
    }

    public IListItem[] Items { get; }

    public ZaldeniaCommand C_Select { get; }

    private async void Select(MenuItem item)
    {
        await NavigationService.Close(this);
        // A menu item with no command only closes the dialog.
        item.Command?.Execute(item.Parameter);
    }
}
