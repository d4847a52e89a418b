/*
 * Contract holding three settable ActivityResultLauncher properties, named for media, intent and
 * camera.
 */
using AndroidX.Activity.Result;
using AndroidX.AppCompat.App;

namespace Zaldenia.Android.Base.Mvx.Contracts
{
	public interface ILauncher
	{
		public ActivityResultLauncher MediaLauncher { get; set; }

		public ActivityResultLauncher IntentLauncher { get; set; }

		public ActivityResultLauncher CameraLauncher { get; set; }
	}
}
