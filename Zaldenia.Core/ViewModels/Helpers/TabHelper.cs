/*
 * Groups a fixed set of view models for a tabbed screen and tracks the selected index. The tab
 * command does nothing unless the second constructor supplies one.
 */
using System.Linq;
using Zaldenia.Core.Commands;

namespace Zaldenia.Core.ViewModels.Helpers
{
    public class TabHelper
    {
        public int SelectedIndex { get; set; }

        public ViewModel[] ViewModels { get; }

        public ZaldeniaCommand TabCommand { get; }

        public TabHelper(params ViewModel[] viewModels)
        {
            ViewModels = viewModels;
            TabCommand = new ZaldeniaCommand(param => {});
        }

        public TabHelper(ZaldeniaCommand tabCommand, params ViewModel[] viewModels) : this(viewModels)
        {
            TabCommand = tabCommand;
        }

        public T GetViewModel<T>() where T : ViewModel
        {
            // Returns the first view model that is a T, or null when none matches.
            return ViewModels.FirstOrDefault(v => v is T) as T;
        }
    }
}
