using Zaldenia.Core.Commands;

namespace Zaldenia.Core.BL.List
{
    /// <summary>An entry of a menu: its title, and the command it runs with its parameter.</summary>
    public class MenuItem : BaseListItem
    {
        public MenuItem()
        {
        }

        /// <summary>
        /// Title is copied from command.Text once, and command must not be null.
        /// </summary>
        public MenuItem(ZaldeniaCommand command, object parameter)
        {
            Title = command.Text;
            Command = command;
            Parameter = parameter;
        }

        public ZaldeniaCommand Command { get; set; }

        public object Parameter { get; set; }
    }
}
