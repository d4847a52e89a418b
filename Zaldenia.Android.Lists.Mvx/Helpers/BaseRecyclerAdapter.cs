/*
 * Builds and binds list rows from a BaseTemplateSelector instead of inflated layouts. The selector
 * turns each item into a view type id. OnCreateViewHolder turns that id back into a view holder
 * type and constructs it around an empty LinearLayout. OnBindViewHolder lets MvvmCross bind the
 * row, then hands the item to the holder through IBaseViewHolder. Rows attaching to and detaching
 * from the window are also raised as events.
 */
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zaldenia.Android.Lists.Mvx.Contracts;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace Zaldenia.Android.Lists.Mvx.Helpers;

    public class BaseRecyclerAdapter : MvxRecyclerAdapter
    {
        private IMvxTemplateSelector _selector;

        public BaseRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext) { 
        }

        /// <summary>
        /// Only a BaseTemplateSelector is kept; any other selector is stored as null.
        /// </summary>
        public override IMvxTemplateSelector ItemTemplateSelector
        {
            get => _selector;
            set => _selector = value as BaseTemplateSelector;
        }
        
        public override int GetItemViewType(int position)
        {
            var item = GetItem(position);
            
            return ((BaseTemplateSelector)ItemTemplateSelector!).GetItemViewType(item);
        }

        /// <summary>
        /// The base call runs first so MvvmCross bindings are in place before the holder's Update.
        /// Update is called only when the holder's runtime type is exactly the view holder type
        /// registered for its view type, so a subclass of that type is not updated.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            base.OnBindViewHolder(holder, position);
            
            var item = GetItem(position);
            var baseSelector = ItemTemplateSelector as BaseTemplateSelector;

            var itemType = baseSelector?.GetViewTemplate(holder.ItemViewType)?.ViewHolder;
            
            if (holder?.GetType() == itemType)
            {
                if (holder is IBaseViewHolder vh)
                    vh.Update(item, position, ItemCount);
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup? parent, int viewType)
        {
            // Each holder gets its own binding context, built from the parent's context and this
            // adapter's inflater.
            var context = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);
            
            var initView = new LinearLayout(parent.Context)
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                    ViewGroup.LayoutParams.WrapContent)
            };
            
            // GetViewTemplate falls back to the template with id 0 when viewType is unknown, so
            // this throws only when neither exists.
            var viewHolderType = ((BaseTemplateSelector)ItemTemplateSelector)?.GetViewTemplate(viewType)?.ViewHolder;
            
            if (viewHolderType == null)
                throw new NotImplementedException($"Can not find viewtemplate for type {viewType}");
            
            // The holder type is constructed by reflection with the layout and the binding
            // context, matching BaseViewHolder's constructor.
            var holder = (RecyclerView.ViewHolder)Activator.CreateInstance(viewHolderType, initView, context);
            if (holder is IBaseViewHolder)
            {
                // The recycler view is handed to the holder only when the parent is a
                // BaseRecyclerView or derives from it.
                var rec = parent as BaseRecyclerView;
                if (rec != null)
                    ((IBaseViewHolder)holder).ParentRecyclerView = rec;
            }
            
            return holder;
        }
        
        public event EventHandler<Java.Lang.Object> OnViewAttached;
        public event EventHandler<Java.Lang.Object> OnViewDetached;
        
        /// <summary>
        /// Subscribers see the holder before the base handling runs; the detach override uses the
        /// same order.
        /// </summary>
        public override void OnViewAttachedToWindow(Java.Lang.Object holder)
        {
            OnViewAttached?.Invoke(this, holder);
            base.OnViewAttachedToWindow(holder);
        }

        public override void OnViewDetachedFromWindow(Java.Lang.Object holder)
        {
            OnViewDetached?.Invoke(this, holder);
            base.OnViewDetachedFromWindow(holder);
        }
    }
