/*
 * Helpers for MvvmCross navigation with tabs. One finds a generic three-parameter Navigate method
 * by reflection, so callers can pass a parameter whose type is known only at runtime. The tab
 * helpers read the TabViewModelAttribute on a view model's type. They use its tab key to find the
 * matching tab in the navigation service's tab list and tab stacks. When a tab is switched, they
 * drive the view lifecycle, recursing into the first view model of each tab's stack and into the
 * selected tab of nested tab view models.
 */
using System;
using System.Linq;
using System.Reflection;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.Services;
using Zaldenia.Core.ViewModels.Contracts;
using MvvmCross;
using MvvmCross.Navigation;
using Microsoft.Maui.Devices;
using MvvmCross.ViewModels;

namespace Zaldenia.Core.Common
{
    public static class NavigationExtensions
    {
        public static MethodInfo GetNavigationMethodInfoWithParameter(this IMvxNavigationService service, Type viewModelType, object parameter)
        {
            // First throws if no Navigate method has two generic arguments and three parameters.
            // parameter must not be null, because its runtime type becomes the second generic
            // argument.
            return service.GetType().GetMethods().First(i => i.Name == "Navigate" && i.IsGenericMethod && i.GetGenericArguments().Length == 2 && i.GetParameters().Length == 3).MakeGenericMethod(viewModelType, parameter.GetType());
        }

        public static TabViewModelAttribute GetTabViewModelAttribute(this Type type)
        {
            // Matches the attribute type itself or any subclass and returns the first such
            // attribute, or null.
            return type.GetCustomAttributes().FirstOrDefault(q => q.GetType() == typeof(TabViewModelAttribute) || q.GetType().IsSubclassOf(typeof(TabViewModelAttribute))) as TabViewModelAttribute;
        }

        public static void TabSwitched(this ITabViewModel viewModel, TabViewModelAttribute selectedTabAttribute)
        {
            // Tabs are matched by tab key. A null selectedTabAttribute matches a tab whose
            // attribute is missing or whose key is null.
            var tab = Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>().TabList.FirstOrDefault(q => q.GetType().GetTabViewModelAttribute()?.GetTabKey() == selectedTabAttribute?.GetTabKey());
            // When no tab matches or it is already selected, nothing happens, and OnTabSwitched is
            // not called either.
            if (tab == null || viewModel.SelectedTab == tab) return;

            // On iOS only the selection changes; no lifecycle calls are made here.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                viewModel.SelectedTab = tab;
            }
            else
            {
                // The old tab is kept here because SelectedTab is replaced before the old tab gets
                // its Disappeared calls.
                var selectedTab = viewModel.SelectedTab;
                selectedTab.RecursiveViewDisappearing();
                tab.RecursiveViewAppearing();
                viewModel.SelectedTab = tab;
                selectedTab.RecursiveViewDisappeared();
                tab.RecursiveViewAppeared();
            }
            
            viewModel.OnTabSwitched(selectedTabAttribute);
        }

        private static IMvxViewModel GetTopViewModelFromTabStack(this IMvxViewModel parentViewModel)
        {
            // Returns null unless the type has a tab attribute and the service holds a stack for
            // its key. Otherwise it returns that stack's first element, or null if the stack is
            // empty.
            if (parentViewModel?.GetType().GetTabViewModelAttribute() == null) return null;
            var key = parentViewModel.GetType().GetTabViewModelAttribute().GetTabKey();
            if (!Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>().TabStacks.ContainsKey(key)) return null;
            return Mvx.IoCProvider.Resolve<IZaldeniaNavigationService>().TabStacks[key].FirstOrDefault();
        }

        private static void RecursiveViewAppearing(this IMvxViewModel viewModel)
        {
            // The view model is notified first, then the first view model of its tab stack, then
            // its selected tab, so outer view models receive each event before inner ones.
            viewModel?.ViewAppearing();
            var innerViewModel = viewModel?.GetTopViewModelFromTabStack();
            innerViewModel?.RecursiveViewAppearing();
            if (viewModel is ITabViewModel innerTabViewModel)
            {
                var selTabViewModel = innerTabViewModel.SelectedTab;
                selTabViewModel?.RecursiveViewAppearing();
            }
        }

        private static void RecursiveViewAppeared(this IMvxViewModel viewModel)
        {
            viewModel?.ViewAppeared();
            var innerViewModel = viewModel?.GetTopViewModelFromTabStack();
            innerViewModel?.RecursiveViewAppeared();

            if (viewModel is ITabViewModel innerTabViewModel)
            {
                var selTabViewModel = innerTabViewModel.SelectedTab;
                selTabViewModel?.RecursiveViewAppeared();
            }
        }

        private static void RecursiveViewDisappearing(this IMvxViewModel viewModel)
        {
            viewModel?.ViewDisappearing();
            var innerViewModel = viewModel?.GetTopViewModelFromTabStack();
            innerViewModel?.RecursiveViewDisappearing();

            if (viewModel is ITabViewModel innerTabViewModel)
            {
                var selTabViewModel = innerTabViewModel.SelectedTab;
                selTabViewModel?.RecursiveViewDisappearing();
            }
        }

        private static void RecursiveViewDisappeared(this IMvxViewModel viewModel)
        {
            viewModel?.ViewDisappeared();
            var innerViewModel = viewModel?.GetTopViewModelFromTabStack();
            innerViewModel?.RecursiveViewDisappeared();

            if (viewModel is ITabViewModel innerTabViewModel)
            {
                var selTabViewModel = innerTabViewModel.SelectedTab;
                selTabViewModel?.RecursiveViewDisappeared();
            }
        }
    }
}
