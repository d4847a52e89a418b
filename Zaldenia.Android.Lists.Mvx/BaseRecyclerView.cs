/*
 * Extends the MvvmCross recycler view with switches that block scrolling on each axis, and with a
 * template selector that maps item data types to view holder types. Callers first register
 * mappings through AddSelector, OverrideSelector or SetTemplateSelector. They then assign
 * BindingContext, which builds an adapter of the generic type and attaches the selector. The
 * non-generic class fixes that type to BaseRecyclerAdapter.
 */
using System;
using Android.Content;
using Android.Util;
using Zaldenia.Android.Lists.Mvx.Helpers;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Extensions;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;

namespace Zaldenia.Android.Lists.Mvx;

    public class BaseRecyclerView : BaseRecyclerView<BaseRecyclerAdapter>
    {
        public BaseRecyclerView(Context context) : base(context)
        {
        }

        public BaseRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class BaseRecyclerView<TRecyclerAdapter> : MvxRecyclerView where TRecyclerAdapter : BaseRecyclerAdapter
    {
        private BaseRecyclerAdapter _adapter;
        private IMvxBindingContext _bindingContext;

        public BaseTemplateSelector TemplateSelector { get; private set; }

        public bool VerticalScrollEnabled { get; set; } = true;

        public bool HorizontalScrollEnabled { get; set; } = true;

        public BaseRecyclerView(Context context) : base(context, null)
        {
        }

        public BaseRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Reports no horizontal scrolling while HorizontalScrollEnabled is false, whatever the
        /// layout manager allows; the vertical override does the same for its own axis.
        /// </summary>
        public override bool CanScrollHorizontally(int direction)
        {
            return HorizontalScrollEnabled && base.CanScrollHorizontally(direction);
        }

        public override bool CanScrollVertically(int direction)
        {
            return VerticalScrollEnabled && base.CanScrollVertically(direction);
        }

        public void SetTemplateSelector(BaseTemplateSelector selector)
        {
            TemplateSelector = selector;
        }

        /// <summary>
        /// Creates the selector on first use, so mappings can be chained. Registering the same view
        /// holder and data type pair again keeps its original view type id.
        /// </summary>
        public BaseRecyclerView<TRecyclerAdapter> AddSelector(Type viewType, Type dataType)
        {
            if (TemplateSelector == null)
                TemplateSelector = new BaseTemplateSelector();

            TemplateSelector.AddTemplate(viewType, dataType);
            return this;
        }
        
        /// <summary>
        /// Replaces the mapping for dataType with viewType under a new view type id, instead of
        /// adding a second entry.
        /// </summary>
        public void OverrideSelector(Type viewType, Type dataType)
        {
            if (TemplateSelector == null)
                TemplateSelector = new BaseTemplateSelector();

            TemplateSelector.OverrideTemplate(viewType, dataType);
        }

        public IMvxBindingContext BindingContext
        {
            get => _bindingContext;
            // Every assignment builds a fresh adapter of TRecyclerAdapter through its constructor
            // that takes the binding context. It then throws if no selector has been registered
            // yet.
            set
            {
                _bindingContext = value;

                _adapter = (TRecyclerAdapter)Activator.CreateInstance(typeof(TRecyclerAdapter), _bindingContext);
                Adapter = _adapter;
                ItemTemplateSelector = TemplateSelector ?? throw new NotImplementedException("No BaseTemplateSelector set!");
            }
        }
    }
