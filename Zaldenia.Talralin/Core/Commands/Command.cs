using Zaldenia.Core.Commands;
using Zaldenia.Core.UI;
using Zaldenia.Talralin.Server.Common;

namespace Zaldenia.Talralin.Core.Commands;

/// <summary>A command of Talralin's screens: named for tracking, drawn as a button of its type, with an icon where menus show one.</summary>
public class Command : ZaldeniaCommand
{
    /// <summary>
    /// Name is a function, so the tracking name is built when asked, not when the command is made.
    /// </summary>
    public Command(Func<string> name, Func<object, bool> canExecute, Action<object> execute) : base(canExecute, execute) => Name = name;

    public Command(Func<string> name, Action<object> execute) : this(name, null, execute)
    {
    }

    public Func<string> Name { get; }

    /// <summary>
    /// Type and Icon are set only in an object initializer and stay fixed afterwards.
    /// </summary>
    public ButtonType Type { get; init; }

    public ZaldeniaImage Icon { get; init; }
}
