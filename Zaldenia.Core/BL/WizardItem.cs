/*
 * A list item for one wizard step: its type, HTML content, image, button text and command, plus
 * nested list items as sections.
 */
using Zaldenia.Core.BL.Contracts;
using Zaldenia.Core.BL.List;
using Zaldenia.Core.Commands;
using System;
using System.Collections.Generic;

namespace Zaldenia.Core.BL
{
    public class WizardItem : BaseListItem
    {
        public WizardType Type { get; set; }

        public string Html { get; set; }

        public Uri ImageUri { get; set; }

        public string ButtonText { get; set; }

        public ZaldeniaCommand Command { get; set; }

        public IEnumerable<IListItem> Sections { get; set; }
    }
}
