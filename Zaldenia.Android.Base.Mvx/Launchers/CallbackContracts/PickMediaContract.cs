/*
 * Two activity-result contracts: one picks images, the other takes a photo into a given Uri. Each
 * stores state in a field during CreateIntent, and ParseResult reads that field afterwards, so
 * ParseResult relies on CreateIntent having run first on the same instance. Image picking returns
 * a PickMediaResult holding the chosen Uris. Photo capture returns the output Uri it handed to the
 * camera.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Provider;
using AndroidX.Activity.Result.Contract;
using Zaldenia.Android.Base.Mvx.Extensions;
using Zaldenia.Android.Base.Mvx.Launchers.CallbackResults;
using Zaldenia.Core.Services.Events;
using Java.Lang;
using Object = Java.Lang.Object;
using Uri = Android.Net.Uri;

namespace Zaldenia.Android.Base.Mvx.Launchers.CallbackContracts;

public class PickMediaContract : ActivityResultContract
{
	private MediaInteractionRequestEventArgs? _args;

	public override Intent CreateIntent(Context context, Object? input)
	{
		// The input must be a MediaInteractionRequestEventArgs wrapped with ToJavaObject.
		// FromJavaObject disposes the wrapper, so the same input cannot be unwrapped a second
		// time.
		_args = input.FromJavaObject<MediaInteractionRequestEventArgs>();
		var intentType = "image/*";

		Intent intent;

		if (ActivityResultContracts.PickVisualMedia.IsPhotoPickerAvailable)
		{
			intent = new Intent(MediaStore.ActionPickImages);

			// The maximum-count extra is added only when more than one image is allowed.
			if (_args!.SelectionLimit > 1)
			{
				intent.PutExtra(MediaStore.ExtraPickImagesMax, _args.SelectionLimit);
			}
		}
		else
		{
			intent = new Intent(Intent.ActionOpenDocument);
			intent.AddCategory(Intent.CategoryOpenable);
			// The document fallback can only switch multiple selection on or off and sets no
			// count. That is why ParseResult trims the returned list to SelectionLimit.
			intent.PutExtra(Intent.ExtraAllowMultiple, _args!.SelectionLimit > 1);
		}

		intent.SetType(intentType);
		return intent;
	}

	public override Object ParseResult(int resultCode, Intent? intent)
	{
		var items = new List<Uri>();
		
		if (intent?.ClipData is { } clipData)
		{
			// Example: with a limit of 3 and 5 clip items, only the first 3 are read. An item with
			// a null Uri is skipped and not replaced, so fewer may come back.
			var weAllowedItemCount = clipData.ItemCount > _args!.SelectionLimit
				? _args.SelectionLimit
				: clipData.ItemCount;

			for (int i = 0; i < weAllowedItemCount; i++)
			{
				var uri = clipData.GetItemAt(i)!.Uri;
				if (uri is not null)
				{
					items.Add(uri);
				}
			}
		}

		// A single pick arrives in Data. It is added only when it is not already among the clip
		// items.
		if (intent?.Data is { } data && !items.Contains(data))
		{
			items.Add(data);
		}

		var result = new PickMediaResult
		{
			Items = items.ToArray()
		};

		// Any result code other than Ok, such as a cancel, returns null instead of the built
		// result.
		if (resultCode != (int)Result.Ok)
		{
			return null!;
		}

		return result;
	}
}

public class TakePictureWithUriContract : ActivityResultContract
{
    private Uri? _imageUri;

    public override Intent CreateIntent(Context context, Object? input)
    {
	    // The input may be a prepared Intent, which is used as is, or a Uri. Otherwise a new
	    // image-capture intent is created.
	    var intent = input as Intent ?? new Intent(MediaStore.ActionImageCapture);

        // The Uri comes from a Uri input, or else from the EXTRA_OUTPUT of the supplied intent.
        // When neither exists, _imageUri keeps its earlier value.
        if ((input as Uri ?? intent.GetParcelableExtra(MediaStore.ExtraOutput)) is Uri uri)
        {
	        // Save Uri for callback
	        _imageUri = uri;
            intent.PutExtra(MediaStore.ExtraOutput, uri);
        }
        
        return intent;
    }

    public override SynchronousResult GetSynchronousResult(Context context, Object? input)
    {
	    return base.GetSynchronousResult(context, input);
    }

    public override Object? ParseResult(int resultCode, Intent? intent)
    {
	    // A non-Ok code returns null. Otherwise the Uri saved by the last CreateIntent is
	    // returned, and the intent's own data is ignored.
	    if (resultCode != (int)Result.Ok)
	    {
		    return null;
	    }
	    
	    // We return supplied Uri from creation
	    return _imageUri;
    }
}
