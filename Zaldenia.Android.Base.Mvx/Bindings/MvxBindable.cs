/*
 * Base Android View that binds a TObject data context through MvvmCross. The constructor creates
 * the binding context. Each DataContext assignment disposes the previous fluent binding set,
 * builds a new one, lets the subclass's CreateBindings fill BindingSet, then applies it.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Zaldenia.Android.Base.Mvx.Contracts;
using MvvmCross;
using MvvmCross.Binding;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;

namespace Zaldenia.Android.Base.Mvx.Bindings
{
    public abstract class MvxBindable<TObject> : View, IZaldeniaMvxBindable
    {
        protected MvxFluentBindingDescriptionSet<MvxBindable<TObject>, TObject> BindingSet;

        public abstract void CreateBindings();
        protected MvxBindable(Context? context) : base (context)
        {
            this.CreateBindingContext();
        }
        [MvxSetToNullAfterBinding]
        public object DataContext
        {
            get => BindingContext?.DataContext;
            set
            {
                // Relies on the context created in the constructor; the context is set before the
                // bindings are rebuilt so the new set sees the new source.
                BindingContext.DataContext = value;
                CreateBindingSet();
            }
        }

        public IMvxBindingContext BindingContext { get; set; }

        void CreateBindingSet()
        {
            BindingSet?.Dispose();
            BindingSet = this.CreateBindingSet<MvxBindable<TObject>, TObject>();
            // Must run after BindingSet holds the fresh set and before Apply, because subclasses
            // add their bindings to that set.
            CreateBindings();
		    BindingSet.Apply();
        }
    }
}
