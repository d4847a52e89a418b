/*
 * Activity contract exposing a SnackbarCoordinatorLayout view and accepting
 * InteractionRequestEventArgs interaction requests.
 */
using Android.Views;
using Zaldenia.Core.Services.Events;
using Zaldenia.Android.Base.Mvx.Extensions;


namespace Zaldenia.Android.Base.Mvx.Contracts
{
	public interface IBaseActivity
	{
		public View SnackbarCoordinatorLayout { get; }

		void RequestInteraction(InteractionRequestEventArgs e);
	}
}
