/*
 * Adds flyout presentation on top of BaseViewPresenter. ShowFlyoutView picks the left, main or
 * right container for a view model, stores that id as the attribute's FragmentContentId, and then
 * hands off to the base ShowFragment. Marker attributes of the three generic types on the view
 * model class override the attribute's FlyoutPosition. Hiding a flyout does nothing and reports
 * success.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Zaldenia.Android.Base.Mvx.Attributes;
using Zaldenia.Android.Base.Mvx.Common;
using Zaldenia.Android.Base.Mvx.Contracts;
using Zaldenia.Android.Base.Mvx.Extensions;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace Zaldenia.Android.Base.Mvx.ViewPresenters;

public class FlyoutViewPresenter<TLeftAttribute, TMainAttribute, TRightAttribute>(IEnumerable<Assembly> androidViewAssemblies)
    : BaseViewPresenter(androidViewAssemblies)
    where TLeftAttribute : Attribute
    where TMainAttribute : Attribute
    where TRightAttribute : Attribute
{
    public override void RegisterAttributeTypes()
    {
        base.RegisterAttributeTypes();

        AttributeTypesToActionsDictionary.Register<FlyoutPresentationAttribute>(ShowFlyoutView, HideFlyoutView);
    }

    protected virtual Task<bool> ShowFlyoutView(Type type, FlyoutPresentationAttribute attribute, MvxViewModelRequest request)
    {
        var left = request.ViewModelType.GetCustomAttribute<TLeftAttribute>();
        var main = request.ViewModelType.GetCustomAttribute<TMainAttribute>();
        var right = request.ViewModelType.GetCustomAttribute<TRightAttribute>();

        // The attribute's FlyoutPosition gives the default. Any position other than Left or Right
        // maps to the main view.
        var viewResId = attribute.FlyoutPosition switch
        {
            FlyoutPosition.Left => ResourceIdUtils.Id(Constants.FLYOUT_LEFT_VIEW),
            FlyoutPosition.Right => ResourceIdUtils.Id(Constants.FLYOUT_RIGHT_VIEW),
            _ => ResourceIdUtils.Id(Constants.FLYOUT_MAIN_VIEW)
        };
        // The marker attributes are checked in the order left, right, main, so a later match wins.
        // A view model marked with both the left and main attributes goes to the main view.
        if (left != null)
        {
            viewResId = ResourceIdUtils.Id(Constants.FLYOUT_LEFT_VIEW);
        }

        if (right != null)
        {
            viewResId = ResourceIdUtils.Id(Constants.FLYOUT_RIGHT_VIEW);
        }

        if (main != null)
        {
            viewResId = ResourceIdUtils.Id(Constants.FLYOUT_MAIN_VIEW);
        }

        attribute.FragmentContentId = viewResId;
        // Before a fragment is shown in the main area, a flyout activity is told to run its
        // content navigation.
        if (viewResId == ResourceIdUtils.Id(Constants.FLYOUT_MAIN_VIEW))
        {
            if (CurrentActivity is IFlyoutActivity flyout)
            {
                flyout.FragmentView.DoContentNavigation();
            }
        }
        // The task returned by ShowFragment is not awaited, so this method returns true whatever
        // it reports.
        ShowFragment(type, attribute, request);

        return Task.FromResult(true);
    }

    public virtual Task<bool> HideFlyoutView(IMvxViewModel viewModel, FlyoutPresentationAttribute attribute)
    {
        return Task.FromResult(true);
    }
}
