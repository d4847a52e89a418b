/*
 * One-way MvvmCross target binding that pushes a ZaldeniaCommand into an IZaldeniaCommandBinding
 * target.
 */
using Zaldenia.Android.Base.Mvx.Contracts;
using Zaldenia.Core.Commands;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;

namespace Zaldenia.Android.Base.Mvx.Bindings
{
	public class ZaldeniaCommandBinding : MvxTargetBinding<IZaldeniaCommandBinding, ZaldeniaCommand>
	{
		public ZaldeniaCommandBinding(IZaldeniaCommandBinding target) : base(target) { }

		/// <summary>
		/// Stores the command, hooks events via BindCommand, then calls CommandSet; a null value is
		/// still stored, but BindCommand returns early.
		/// </summary>
		protected override void SetValue(ZaldeniaCommand value)
		{
			Target.Command = value;
			Target.BindCommand();
			Target.CommandSet();
		}

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;
	}
}
