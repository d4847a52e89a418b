/*
 * Class-level marker for dialogs, carrying whether one may close on background.
 */
using System;

namespace Zaldenia.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DialogAttribute : Attribute
    {
        public DialogAttribute() : base()
        {
        }

        public bool CanCloseOnBackground { get; set; }
    }
}
