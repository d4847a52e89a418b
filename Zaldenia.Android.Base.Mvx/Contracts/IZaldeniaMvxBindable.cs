/*
 * A binding context owner whose data context can be set and whose bindings are made by calling
 * CreateBindings.
 */
using MvvmCross.Binding.BindingContext;

namespace Zaldenia.Android.Base.Mvx.Contracts
{
	public interface IZaldeniaMvxBindable : IMvxBindingContextOwner
	{
		object DataContext { get; set; }

		void CreateBindings();
	}
}
