/*
 * Shows a header, a waiver checkbox and an AppFooterView of the ride's choices, built in CreateUI
 * and bound in Bind. The checkbox's text, checked state and visibility follow the view model;
 * visibility goes through IsWaiverEnabled, so the box is hidden when the ride has no waiver. A tap
 * writes the box's state back to AcceptWaiver, and each command in Choices becomes a footer
 * button.
 */
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Zaldenia.Android.Base.Mvx.Converters;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.UI;
using Zaldenia.Talralin.Android.Screens.Base;
using Zaldenia.Talralin.Android.UI.Views;
using Zaldenia.Talralin.Core.UI;
using Zaldenia.Talralin.Core.ViewModels.Rides;

namespace Zaldenia.Talralin.Android.Screens.Dialogs;

/// <summary>Taking part in a ride: its title, the waiver to accept where the ride has one, and a button per choice.</summary>
[MvxDialogFragmentPresentation]
public class RideParticipateDialog : BaseDialog<RideParticipateViewModel>
{
    private TextView _title;
    private ImageView _close;
    private CheckBox _waiver;
    private AppFooterView _choices;

    protected override void CreateUI()
    {
        (_title, _close) = AddHeader();

        _waiver = ViewBuilder.CreateView<CheckBox>(Context, ViewBuilder.Match, ViewBuilder.Wrap, Content);
        _waiver.SetPadding(Dimensions.Padding, Dimensions.Padding16);
        // Checked is read after the tap has toggled it, so AcceptWaiver gets the box's new state.
        _waiver.Click += (sender, e) => ViewModel.AcceptWaiver = _waiver.Checked;

        _choices = ViewBuilder.CreateView<AppFooterView>(Context, ViewBuilder.Match, ViewBuilder.Wrap, Content);
    }

    protected override void Bind()
    {
        var set = CreateBindingSet();
        set.Bind(_title).For(v => v.Text).To(vm => vm.Title);
        set.Bind(_close).For("Click").To(vm => vm.C_Close);
        set.Bind(_waiver).For(v => v.Text).To(vm => vm.T_Waiver);
        set.Bind(_waiver).For(v => v.Checked).To(vm => vm.AcceptWaiver);
        set.Bind(_waiver).For(v => v.Visibility).To(vm => vm.IsWaiverEnabled).WithConversion(new VisibilityConverter());
        set.Bind(_choices).For(v => v.FooterCommands).To(vm => vm.Choices);
        set.Apply();
    }
}
