/*
 * Concrete, otherwise empty BaseSection that SectionGenerator.ToSection creates.
 */
using Zaldenia.Core.BL.Sections.Contracts;

namespace Zaldenia.Core.BL.Sections
{
    public class Section : BaseSection
    {
    }
}
