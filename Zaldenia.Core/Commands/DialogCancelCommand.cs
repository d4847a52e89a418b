using System;

namespace Zaldenia.Core.Commands
{
    /// <summary>The command of a dialog's cancel button.</summary>
    public class DialogCancelCommand : ZaldeniaCommand
    {
        /// <summary>
        /// Passes no can-execute predicate, so Execute always runs the action.
        /// </summary>
        public DialogCancelCommand(Action<object> execute) : base(execute)
        {
        }
    }
}
