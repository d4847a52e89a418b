/*
 * A hint carrying an optional destination type and extra data; both are set through property
 * initialisers, since the constructor takes no arguments.
 */
using System;
using MvvmCross.ViewModels;

namespace Zaldenia.Core.PresentationHints
{
    public class GoBackPresentationHint : MvxPresentationHint
    {
        public Type BackToType { get; set; }
        public object MetaData { get; set; }

        public GoBackPresentationHint() : base() { }
    }
}
