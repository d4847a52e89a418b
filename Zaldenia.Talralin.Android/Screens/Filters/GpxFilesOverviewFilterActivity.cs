/*
 * Builds the filter dialogs for GPX file overviews, shown as dialog fragments. Three empty
 * subclasses tie the shared base to the general, public and favorites filter view models, so all
 * three use one layout. The base adds a header row and a footer to the content. Bind then connects
 * the clear button and the footer to the view model's reset command and footer commands.
 * AddSelectors tells the list which row view draws ride filters, GPX file filters and range
 * sliders.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Zaldenia.Talralin.Android.UI.Elements.Buttons;
using Zaldenia.Talralin.Android.UI.Sections;
using Zaldenia.Talralin.Core.BL.ListItems;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Zaldenia.Android.UI;
using Zaldenia.Talralin.Core.ViewModels;
using Zaldenia.Talralin.Android.Screens.Base;
using Zaldenia.Talralin.Android.UI.SelectionViews;
using Zaldenia.Talralin.Android.UI.ViewHolders;
using Zaldenia.Talralin.Core.BinderSetters;
using Zaldenia.Talralin.Core.BL.ListItems.Filters;
using Zaldenia.Talralin.Core.BL.Sections;
using Zaldenia.Talralin.Core.UI;
using Zaldenia.Talralin.Core.ViewModels.Filters;
using Zaldenia.Talralin.Core.ViewModels.Filters.Contracts;
using Zaldenia.Talralin.Server.Shared.BL;
using Zaldenia.Android.Base.Mvx.Extensions;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using Zaldenia.Talralin.Android.UI.Views;

namespace Zaldenia.Talralin.Android.Screens.Filters
{
    /// <summary>
    /// The generic argument alone picks the view model, which is why the body is empty.
    /// </summary>
    [MvxDialogFragmentPresentation]
    public class
        GpxFilesOverviewFilterActivity : BaseGpxFilesOverviewFilterActivity<GpxFilesOverviewFilterViewModel>
    {
        
    }

    [MvxDialogFragmentPresentation]
    public class
        GpxFilesPublicOverviewFilterActivity : BaseGpxFilesOverviewFilterActivity<GpxFilesPublicFilterViewModel>
    {
        
    }
    
    [MvxDialogFragmentPresentation]
    public class
        GpxFilesFavoritesOverviewFilterActivity : BaseGpxFilesOverviewFilterActivity<GpxFilesFavoritesFilterViewModel>
    {
        
    }
    
    /// <summary>
    /// The constraint ensures every subclass's view model has C_Reset and FooterCommands, which
    /// Bind needs.
    /// </summary>
    public abstract class BaseGpxFilesOverviewFilterActivity<TGpxFilesOverviewFilterViewModel> : BaseListDialogFragment<TGpxFilesOverviewFilterViewModel>
        where TGpxFilesOverviewFilterViewModel : GpxFilesOverviewFilterViewModel
    {
        /// <summary>
        /// Set in CreateHeader and CreateFooter and then used as binding targets in Bind, so those
        /// creation steps have to run first.
        /// </summary>
        private AppButton _clearFilter;
        private AppFooterView _footer;
        
        protected override void CreateHeader()
        {
            var row = ViewBuilder.CreateView<LinearLayout>(Context, ViewBuilder.Match, ViewBuilder.Wrap);
            row.SetPadding(Dimensions.Padding, Dimensions.Padding16);
            row.SetGravity(GravityFlags.CenterVertical | GravityFlags.Left);
            Content.AddView(row);
            
            Title = ViewBuilder.CreateView<TextView>(Context, ViewBuilder.Wrap, ViewBuilder.Wrap);
            Title.SetSize(Dimensions.FontTitleSize);
            Title.SetTextColor(Colors.Text.ToColor());
            Title.SetFont(Fonts.PrimaryFontBlack.ToFont());
            row.AddView(Title);
            
            // A zero-width child with weight 1 fills the space between the title and the close
            // icon, which keeps the icon at the right edge; the clear button sits inside this
            // space.
            var spacer = ViewBuilder.CreateView<LinearLayout>(Context, 0, ViewBuilder.Wrap);
            spacer.SetMarginLeft(Dimensions.Padding);
            row.AddView(spacer);
            spacer.SetWeight(1f);
            
            _clearFilter = ViewBuilder.CreateView<AppButton>(Context, ViewBuilder.Wrap);
            spacer.AddView(_clearFilter);

            CloseIcon = ViewBuilder.CreateView<ImageView>(Context, Dimensions.IconSize);
            CloseIcon.SetImageDrawable(Images.IconCloseDialog.ToDrawable());
            CloseIcon.Click -= (si, e) => Close();
            CloseIcon.Click += (si, e) => Close();
            row.AddView(CloseIcon);
        }

        protected override void CreateFooter()
        {
            _footer = ViewBuilder.CreateView<AppFooterView>(Context, ViewBuilder.Match, ViewBuilder.Wrap);
            Content.AddView(_footer);
        }
        
        protected override void Bind()
        {
            base.Bind();

            var set = CreateBindingSet();
            // The button gets the C_Reset object as its data context rather than a click binding,
            // so what it shows and does come from that object.
            set.Bind(_clearFilter).For(ViewBinder.DataContextProperty).To(vm => vm.C_Reset);
            set.Bind(_footer).For(ViewBinder.FooterCommandsProperty).To(vm => vm.FooterCommands);
            set.Apply();
        }

        protected override void AddSelectors()
        {
            // Each selector pairs a row view type with the item type it renders; for example, a
            // FilterListItem<GpxFile> is drawn by GpxFilterListView.
            List
                .AddSelector(typeof(RideFilterListView), typeof(FilterListItem<BaseRide>))
                .AddSelector(typeof(GpxFilterListView), typeof(FilterListItem<GpxFile>))
                .AddSelector(typeof(RangeSliderSectionView), typeof(RangeSliderSectionItem));
        }
    }
}
