/*
 * A button section item whose command sets the item's accessibility type, text and role each time
 * the command is assigned, through either Value or Command.
 */
using Zaldenia.Core.Commands;
using Zaldenia.Core.BL.Sections.Contracts;
using Zaldenia.Core.Attributes;

namespace Zaldenia.Core.BL.Sections
{
    [SectionItemConfiguration(SectionItemType.Button)]
    public class ButtonSectionItem : BaseSectionItem<ZaldeniaCommand>
    {
        /// <summary>
        /// Backing field for Command only; Value is stored by the base.
        /// </summary>
        ZaldeniaCommand _command;
        public override ZaldeniaCommand Value
        {
            get => base.Value;
            set
            {
                base.Value = value;
                // The new command must not be null, because its accessibility members are read
                // right after the base stores it.
                AccessibilityType = base.Value.AccessibilityType;
                AccessibilityText = base.Value.AccessibilityText;
                AccessibilityRole = base.Value.AccessibilityRole;
            }
        }

        public override ZaldeniaCommand Command
        {
            get => _command;
            set
            {
                _command = value;
                AccessibilityType = value.AccessibilityType;
                AccessibilityText = value.AccessibilityText;
                AccessibilityRole = value.AccessibilityRole;
            }
        }
    }
}
