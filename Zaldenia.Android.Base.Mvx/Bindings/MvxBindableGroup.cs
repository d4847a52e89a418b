/*
 * Android ViewGroup counterpart of MvxBindable. It creates a binding context on construction. On
 * every DataContext assignment it disposes the old fluent binding set, builds a new one, has the
 * subclass's CreateBindings populate BindingSet, and applies it.
 */
using Android.Content;
using Android.Views;
using Zaldenia.Android.Base.Mvx.Contracts;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;

namespace Zaldenia.Android.Base.Mvx.Bindings
{
    public abstract class MvxBindableGroup<TObject> : ViewGroup, IZaldeniaMvxBindable
    {
        protected MvxFluentBindingDescriptionSet<MvxBindableGroup<TObject>, TObject> BindingSet;

        public abstract void CreateBindings();
        protected MvxBindableGroup(Context? context) : base (context)
        {
            this.CreateBindingContext();
        }
        
        [MvxSetToNullAfterBinding]
        public object DataContext
        {
            get => BindingContext?.DataContext;
            set
            {
                BindingContext.DataContext = value;
                CreateBindingSet();
            }
        }

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Empty body, so no child views are positioned here; a subclass that holds children has to
        /// override it to lay them out.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }

        void CreateBindingSet()
        {
            BindingSet?.Dispose();
            BindingSet = this.CreateBindingSet<MvxBindableGroup<TObject>, TObject>();
            // Runs between creating and applying the set, since the subclass writes its bindings
            // into BindingSet.
            CreateBindings();
		    BindingSet.Apply();
        }
    }
}
