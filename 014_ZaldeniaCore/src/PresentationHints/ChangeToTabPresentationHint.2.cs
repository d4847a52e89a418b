using MvvmCross.ViewModels;
using System;

namespace Zaldenia.Core.PresentationHints
{
    public class ChangeToTabpresentationHint : MvxPresentationHint
    {
        public Type TargetViewModelType { get; set; }

        public string GroupName { get; set; }

        public ChangeToTabpresentationHint(Type targetViewModelType, string groupName) : base((MvxBundle)null)
        {
            TargetViewModelType = targetViewModelType;
            GroupName = groupName;
        }
    }
}
