using Android.Content;
using Uri = Android.Net.Uri;

namespace Zaldenia.Android.Utils
{
    public static class ImageUtils
    {
        /// <summary>The file the camera writes the last photo to.</summary>
        public static Java.IO.File Photo { get; set; }

        /// <summary>A new, empty JPEG file for a photo: in the app's files folder, or in the external cache.</summary>
        public static Java.IO.File CreateImageFile(Context context, bool external)
        {
            var folder = external ? context.ExternalCacheDir : context.FilesDir;
            // The timestamp prefix plus the random part CreateTempFile adds keep names apart
            // within one second. The file exists, empty, on return.
            return Java.IO.File.CreateTempFile("JPEG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_", ".jpg", folder);
        }

        /// <summary>The path of a picked or taken file: a file URI's own path, else a copy of the content in the cache.</summary>
        public static string GetImagePathFromResult(Context context, Uri uri)
        {
            if (uri.Scheme == "file")
                return uri.Path;

            // Without a usable last path segment a random name is used. A same-named file in the
            // cache is overwritten.
            var name = System.IO.Path.GetFileName(uri.Path ?? "") is { Length: > 0 } last ? last : Guid.NewGuid().ToString("N");
            var path = System.IO.Path.Combine(context.ExternalCacheDir.Path, name);
            // When the URI already points at this cache path, nothing is copied.
            if (path == uri.Path)
                return path;
            using (var input = context.ContentResolver.OpenInputStream(uri))
            using (var output = File.Create(path))
                input.CopyTo(output);
            return path;
        }
    }
}
