/*
 * Marks a view model as a tab and gives its index, default flag, group and icon names. A tab's
 * identity is the key GroupName_TabIndex, so tabs in different groups may share an index. Reading
 * ViewModel resolves the navigation service from the MvvmCross IoC container, picks the open tab
 * view models whose attribute has the same key, keeps the newest and closes the rest.
 */
using System;
using System.Linq;
using System.Reflection;
using Zaldenia.Core.Common;
using Zaldenia.Core.Services;
using Zaldenia.Core.ViewModels;
using MvvmCross;

namespace Zaldenia.Core.Attributes
{
    /// <summary>
    /// Indicates that certain view model should be display as part of Tab
    /// </summary>
    public class TabViewModelAttribute : Attribute
    {
        public TabViewModelAttribute(int tabIndex, bool isDefault = false, string groupName = null)
        {
            this.TabIndex = tabIndex;
            this.IsDefault = isDefault;
            this.GroupName = groupName;
        }

        public string GroupName { get; }

        /// <summary>
        /// Determines the index of the tab
        /// </summary>
        public int TabIndex { get; set; }
        public bool IsDefault { get; set; }
        /// <summary>
        /// Title of the Tab, note that this can be translatable.
        /// </summary>
        [Obsolete]
        public string TabTitle { get; set; }
        public string TabIconName { get; set; }
        public string TabSelectedIconName { get; set; }
        /// <summary>
        /// Computed on every read, so a read can close view models as a side effect.
        /// </summary>
        public virtual ViewModel ViewModel => this.GetViewModel();

        /// <summary>
        /// A null group gives a leading underscore: index 2 with no group is "_2", and group "Main"
        /// with index 0 is "Main_0".
        /// </summary>
        public virtual string GetTabKey() => $"{GroupName}_{TabIndex}";

        [Obsolete]
        public virtual string GetTabTitle() => TabTitle.Translate() ?? TabTitle;
        
        public virtual string GetTabIconName() => TabIconName;
        public virtual string GetTabSelectedIconName() => TabSelectedIconName;


        protected virtual ViewModel GetViewModel()
        {
            try
            {
                var navService = Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>();
                // Matches the attribute or any subclass of it. Ordering by CreatedAt descending
                // puts the newest instance first, and non-ViewModel entries are dropped.
                var viewModels = navService.TabList.Where(tabVm => tabVm.GetType().GetCustomAttributes().FirstOrDefault(q => q.GetType() == typeof(TabViewModelAttribute) || q.GetType().IsSubclassOf(typeof(TabViewModelAttribute))) is TabViewModelAttribute att && att.GetTabKey() == this.GetTabKey()).OfType<ViewModel>().OrderByDescending(i => i.CreatedAt).ToArray();
                switch (viewModels.Length)
                {
                    case 0:
                        return null;
                    case 1:
                        return viewModels.First();
                    default:
                        // Every older duplicate is closed and the newest is kept; the tasks Close
                        // returns are not awaited.
                        foreach (var vm in viewModels.Skip(1))
                            navService.Close(vm);
                        return viewModels.First();

                }
            }
            catch (Exception e)
            {
                // Any failure, including a failed resolve, is written to debug output, reported to
                // AppCenter when it is set, and yields null.
                Debug.WriteLine(e);
                Zaldenia.Core.Modules.AppCenter?.TrackError(e);
                return null;
            }
        }
    }
}
