/*
 * Abstract MvvmCross fragment shown as a page of a bottom navigation host. PresentationAttribute
 * converts the resource names to ids with Id() and tags the fragment with its Java name. For an
 * instance request, it adds the view model's hash code to that tag. When the request carries a
 * "parentTab" value, it finds the open view model whose TabViewModelAttribute key matches and uses
 * that view model's view type as the fragment host. The view setup and one-time binding on the
 * first OnResume work as in the tab fragment.
 */
using System;
using System.Linq;
using System.Reflection;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zaldenia.Android.Base.Mvx.Attributes;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.Services;
using Zaldenia.Core.ViewModels;
using MvvmCross;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace Zaldenia.Android.Base.Mvx.Lifecycle;

public abstract class BottomNavigationTabFragment<TViewModel> : BaseFragment<TViewModel>, IMvxOverridePresentationAttribute
    where TViewModel : ViewModel
{
    protected LinearLayout? Container;

    private bool _isBound;

    protected abstract string BottomNavigationViewResourceId { get; }

    protected abstract string FragmentContainerResourceId { get; }

    protected abstract Type ActivityHostViewModelType { get; }

    protected abstract void CreateView();

    protected abstract void Bind();

    /// <inheritdoc />
    protected BottomNavigationTabFragment()
    {
    }

    public virtual MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest request)
    {
        // This stays null unless a "parentTab" value resolves to an open view model.
        Type? fragmentHostView = null;
        
        ZaldeniaBottomNavigationPresentationAttribute presentationAttribute =
            new(BottomNavigationViewResourceId.Id(),
                FragmentContainerResourceId.Id(),
                ActivityHostViewModelType);

        var tag = GetType().FragmentJavaName();
        
        if (request is MvxViewModelInstanceRequest instanceRequest)
        {
            // Adding the instance's hash code gives different view-model instances of the same
            // fragment type different tags.
            var instanceHashCode = instanceRequest.ViewModelInstance!.GetHashCode();
            tag += $"_{instanceHashCode}";
        }
        
        // The ?? false treats a missing PresentationValues the same as having no parent tab.
        if (request.PresentationValues?.ContainsKey("parentTab") ?? false)
        {
            var parentTabKey = request.PresentationValues["parentTab"];

            // Takes the first view model known to the navigation service whose tab key equals the
            // requested one. When none matches, no host view type is set.
            var parentTab = MvvmCross.Mvx.IoCProvider!.Resolve<IZaldeniaNavigationService>().GetViewModels<ViewModel>()
                .FirstOrDefault(i => i.GetType().GetCustomAttribute<TabViewModelAttribute>() is { } t &&
                        t.GetTabKey() == parentTabKey);

            if (parentTab is not null)
            {
                fragmentHostView = MvvmCross.Mvx.IoCProvider.Resolve<MvvmCross.Views.IMvxViewsContainer>().GetViewType(parentTab.GetType());
            }
        }

        // A host type already set on the attribute is kept. Only a null one is replaced by the
        // parent tab's view type.
        if (presentationAttribute.FragmentHostViewType == null)
        {
            presentationAttribute.FragmentHostViewType = fragmentHostView;
        }

        presentationAttribute.Tag = tag;
        return presentationAttribute; 
    }
    
    public override View? OnCreateView(
        LayoutInflater inflater,
        ViewGroup? container,
        Bundle? savedInstanceState)
    {
        base.OnCreateView(inflater, container, savedInstanceState);
        // The binding context is set before CreateView, so the subclass can bind there.
        this.EnsureBindingContextIsSet();

        Container = new LinearLayout(Context)
        {
            LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent),
            Orientation = Orientation.Vertical
        };

        CreateView();

        return Container;
    }
    
    public override void OnResume()
    {
        // Bind runs before base.OnResume and only once per fragment instance, guarded by _isBound.
        DoBind();
        base.OnResume();
    }

    private void DoBind()
    {
        if (_isBound)
        {
            return;
        }

        Bind();
        _isBound = true;
    }
}
