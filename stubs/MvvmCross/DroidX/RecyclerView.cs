// Stand-in for MvvmCross.DroidX.RecyclerView: a recycler view whose items come from a bound ItemsSource, an adapter that follows
// the source's changes and picks each item's view type with its template selector, and view holders bound to their item.
using System.Collections;
using System.Collections.Specialized;
using Android.Content;
using Android.Util;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.DroidX.RecyclerView.ItemTemplates
{
    public interface IMvxTemplateSelector
    {
        int GetItemViewType(object forItemObject);
    }
}

namespace MvvmCross.DroidX.RecyclerView
{
    /// <summary>A holder whose binding context has the item as its data context.</summary>
    public class MvxRecyclerViewHolder(Android.Views.View itemView, IMvxAndroidBindingContext context)
        : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder(itemView), IMvxBindingContextOwner
    {
        public IMvxBindingContext BindingContext { get; set; } = context;

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }
    }

    /// <summary>Shows the items of its source (following its collection changes); each item's view type comes from the template selector.</summary>
    public abstract class MvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        private IEnumerable _itemsSource;

        protected IMvxAndroidBindingContext BindingContext { get; } = bindingContext;

        public virtual IMvxTemplateSelector ItemTemplateSelector { get; set; }

        public virtual IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (_itemsSource is INotifyCollectionChanged old)
                    old.CollectionChanged -= OnCollectionChanged;
                _itemsSource = value;
                if (_itemsSource is INotifyCollectionChanged changing)
                    changing.CollectionChanged += OnCollectionChanged;
                NotifyDataSetChanged();
            }
        }

        public override int ItemCount => _itemsSource?.Cast<object>().Count() ?? 0;

        public virtual object GetItem(int position) => _itemsSource.Cast<object>().ElementAt(position);

        public override int GetItemViewType(int position) => ItemTemplateSelector.GetItemViewType(GetItem(position));

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position) =>
            ((MvxRecyclerViewHolder)holder).DataContext = GetItem(position);

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();
    }

    /// <summary>A recycler view (vertical unless given another layout manager) that passes its items and template selector to its adapter.</summary>
    public class MvxRecyclerView : AndroidX.RecyclerView.Widget.RecyclerView
    {
        private MvxRecyclerAdapter _adapter;
        private IEnumerable _itemsSource;
        private IMvxTemplateSelector _itemTemplateSelector;

        public MvxRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) => SetLayoutManager(new LinearLayoutManager(context));

        public new MvxRecyclerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                if (value != null)
                    (value.ItemTemplateSelector, value.ItemsSource) = (_itemTemplateSelector, _itemsSource);
                SetAdapter(value);
            }
        }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                _itemsSource = value;
                if (_adapter != null)
                    _adapter.ItemsSource = value;
            }
        }

        public IMvxTemplateSelector ItemTemplateSelector
        {
            get => _adapter?.ItemTemplateSelector ?? _itemTemplateSelector;
            set
            {
                _itemTemplateSelector = value;
                if (_adapter != null)
                    _adapter.ItemTemplateSelector = value;
            }
        }
    }
}
