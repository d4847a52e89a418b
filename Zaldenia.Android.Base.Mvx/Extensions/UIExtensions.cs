/*
 * Resolves Android resources by name at runtime. Names and types are lowercased and looked up in
 * the app's own package through Resources.GetIdentifier, which returns 0 when nothing matches. The
 * string and drawable helpers turn that 0 into Resources.NotFoundException. Overloads without a
 * Context use Application.Context. The file also parses colors from hex and loads fonts from
 * assets.
 */
using System;
using Zaldenia.Core.UI;
using AndroidX.AppCompat.Content.Res;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Zaldenia.Android.Base.Mvx.Extensions;

public static class UIExtensions
{
	/// <summary>
	/// Hex must be in a form Color.ParseColor accepts, such as #RRGGBB or #AARRGGBB.
	/// </summary>
	public static Color ToColor(this ZaldeniaColor color) => Color.ParseColor(color.Hex);
	
	#region Image strings

	public static int GetIdentifier(this string name, string type) => 
		name.GetIdentifier(type, Application.Context);

	public static int GetIdentifier(this string name, string type, Context context) =>
		context.Resources?.GetIdentifier(name.ToLower(), type.ToLower(), context.PackageName) ?? 0;

	public static string GetValue(this string name) => 
		name.GetValue(Application.Context);

	public static string GetValue(this string name, Context context)
	{
		var resourceId = name.GetIdentifier("string", context);
		// 0 is the not-found result of GetIdentifier. It becomes an exception here so an invalid
		// id is never passed on to GetString.
		if (resourceId == 0)
		{
			throw new Resources.NotFoundException("Could not find " + name + " in " + context.PackageName);
		}

		return context.Resources!.GetString(resourceId);
	}

	private static Drawable GetDrawableByName(string name) => 
		GetDrawableByName(name, Application.Context);

	private static Drawable GetDrawableByName(string name, Context context)
	{
		var resourceId = name.GetIdentifier("drawable", context);

		if (resourceId == 0)
		{
			throw new Resources.NotFoundException("Could not find " + name + " in " + context.PackageName);
		}

		return AppCompatResources.GetDrawable(context, resourceId);
	}

	public static Drawable ToDrawable(this string image)
	{
		// Null or empty names are rejected here, before any resource lookup.
		if (string.IsNullOrEmpty(image))
		{
			throw new NotImplementedException("No image set!");
		}

		return GetDrawableByName(image);
	}

	public static Drawable ToDrawable(this string image, Context context)
	{
		if (string.IsNullOrEmpty(image))
		{
			throw new NotImplementedException("No image set!");
		}

		return GetDrawableByName(image, context);
	}

	public static Drawable ToDrawable(this ZaldeniaImage image)
	{
		if (image is null)
		{
			throw new NotImplementedException("No image set!");
		}

		// Only the image's Name is used, resolved as a drawable through Application.Context.
		return GetDrawableByName(image.Name);
	}

	public static Drawable ToDrawable(this ZaldeniaImage image, Context context)
	{
		if (image is null)
		{
			throw new NotImplementedException("No image set!");
		}

		// The Context overload resolves Name against the given context's package and resources.
		return GetDrawableByName(image!.Name, context);
	}
	
	/// <summary>
	/// Reads fontName plus ".ttf" from the root of the app's assets. For example, "Roboto" opens
	/// Roboto.ttf. Unlike resource lookups, the name is not lowercased.
	/// </summary>
	public static Typeface ToFont(this string fontName) => 
		Typeface.CreateFromAsset(Application.Context.Assets, $"{fontName}.ttf");
	
	#endregion
}
