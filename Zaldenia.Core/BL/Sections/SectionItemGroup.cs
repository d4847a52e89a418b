/*
 * Composite item that forwards save, dispose, reset and apply-as-default calls to each child in
 * SectionItems; a null list makes these calls do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Zaldenia.Core.BL.Sections.Contracts;

namespace Zaldenia.Core.BL.Sections
{
   public class SectionItemGroup : BaseSectionItem
    {
        public List<BaseSectionItem> SectionItems { get; set; }

        public SectionItemGroup()
        {
            OnSave = (item, o) =>
            {
                (item as SectionItemGroup)?.SectionItems?.ForEach(q => { q.OnSave?.Invoke(q, o); });
            };
        }

        public override void Dispose()
        {
            SectionItems?.ForEach(q => { q.Dispose(); });
        }

        public override void Reset()
        {
            SectionItems?.ForEach(q => { q.Reset(); });
        }

        public override bool Validate()
        {
            // ToArray runs every child's Validate before All checks the results, so a failure does
            // not skip later children; a null list counts as valid.
            return SectionItems?.Select(q => q.Validate()).ToArray().All(q => q == true) ?? true;
        }

        public override void ApplyValueAsDefault()
        {
            SectionItems?.ForEach(q => { q.ApplyValueAsDefault(); });
        }
    }
}
