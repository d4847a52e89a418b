/*
 * Declares two presentation hints that carry a target view-model type and a group name to the
 * presenter. They differ only in the casing of their names and in whether the base constructor
 * receives an explicit null MvxBundle.
 */
using System;
using MvvmCross.ViewModels;

namespace Zaldenia.Core.PresentationHints
{
    public class ChangeToTabPresentationHint : MvxPresentationHint
    {
        public Type TargetViewModelType { get; set; }
        public string GroupName { get; set; }

        public ChangeToTabPresentationHint(Type targetViewModelType, string groupName)
            : base()
        {
            TargetViewModelType = targetViewModelType;
            GroupName = groupName;
        }
    }

    public class ChangeToTabpresentationHint : MvxPresentationHint
    {
        public Type TargetViewModelType { get; set; }

        public string GroupName { get; set; }

        /// <summary>
        /// The cast selects the MvxBundle overload of the base constructor.
        /// </summary>
        public ChangeToTabpresentationHint(Type targetViewModelType, string groupName) : base((MvxBundle)null)
        {
            TargetViewModelType = targetViewModelType;
            GroupName = groupName;
        }
    }
}
