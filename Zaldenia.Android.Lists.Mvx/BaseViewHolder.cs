/*
 * Base for typed view holders created by BaseRecyclerAdapter. On each bind the adapter calls the
 * untyped IBaseViewHolder.Update, which casts the item to T, stores it in Item and forwards it to
 * the overridable typed Update. Binding setup in Bind is deferred through DelayBind rather than
 * run in the constructor.
 */
using System;
using Android.Content;
using Android.Views;
using Zaldenia.Android.Lists.Mvx.Contracts;
using MvvmCross.Binding.BindingContext;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace Zaldenia.Android.Lists.Mvx;

    public abstract class BaseViewHolder<T> : MvxRecyclerViewHolder, IBaseViewHolder
    {
        protected Context Context;
        public BaseRecyclerView ParentRecyclerView { get; set; }
        protected T Item;

        protected abstract void Bind();

        void IBaseViewHolder.Update(object data, int position, int total)
        {
            try
            {
                // A failed cast is rethrown as a Java exception that names both the actual data
                // type and T.
                Item = (T)data;
            }
            catch (System.Exception)
            {
                throw new Java.Lang.Exception($"typeof {data.GetType()} can not be cast to {typeof(T)}");
            }
            Update(Item, position, total);
        }

        /// <summary>
        /// itemView is the empty LinearLayout the adapter creates. The adapter finds this
        /// constructor by reflection, so subclasses need the same two parameters.
        /// </summary>
        protected BaseViewHolder(ViewGroup itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            Context = itemView.Context;
            this.DelayBind(Bind);
        }

        public virtual void Update(T data, int position, int total)
        {
        }
    }
