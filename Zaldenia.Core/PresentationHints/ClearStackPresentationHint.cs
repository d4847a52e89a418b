/*
 * A hint that carries no data; its type alone is the signal.
 */
using MvvmCross.ViewModels;

namespace Zaldenia.Core.PresentationHints
{
    public class ClearStackPresentationHint : MvxPresentationHint
    {
        public ClearStackPresentationHint() : base() { }
    }
}
