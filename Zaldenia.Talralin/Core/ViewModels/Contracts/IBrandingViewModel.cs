/*
 * Exposes read-only primary and secondary colors as ZaldeniaColor values.
 */
using Zaldenia.Core.UI;

namespace Zaldenia.Talralin.Core.ViewModels.Contracts;

public interface IBrandingViewModel
{
    ZaldeniaColor PrimaryColor { get; }
    ZaldeniaColor SecondaryColor { get; }
}
