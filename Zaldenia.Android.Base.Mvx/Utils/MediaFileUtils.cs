/*
 * Turns media picked by the user, as content URIs or MAUI FileResults, into
 * MediaInteractionPickedResult items. Each item holds the bytes, extension, file name and EXIF
 * date, plus the location for file results. The items are handed to the request's OnSuccess
 * callback. GetFileFromUri opens URI content through the current activity, and GetExif reads
 * metadata from the resolved file path.
 */
using Android.Content;
using Android.Media;
using Zaldenia.Android.Utils;
using Zaldenia.Core;
using Zaldenia.Core.BL;
using Zaldenia.Core.Services.Events;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using Uri = Android.Net.Uri;

namespace Zaldenia.Android.Base.Mvx.Utils;

public static class MediaFileUtils
{
    private static MediaFile GetFileFromUri(Uri uri)
    {
        // Returns null when there is no current activity, or when opening the content fails before
        // the object is built.
        MediaFile fileTrx = null;

        try
        {
            var activity = Platform.CurrentActivity;
            var contentResolver = activity?.ContentResolver;

            if (contentResolver != null)
            {
                fileTrx = new MediaFile
                {
                    MimeType = contentResolver.GetType(uri),
                    FileStream = contentResolver.OpenInputStream(uri)
                };
            }

            return fileTrx;
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
            return fileTrx;
        }
    }

    public static string[] ValidMediaMimeTypes(string[] mimeTypes)
    {
        List<string> validTypes = [];

        // This keeps only image and video types; for example, image/png, application/pdf and
        // video/mp4 yield image/png and video/mp4.
        foreach (var type in mimeTypes)
        {
            if (type.StartsWith("image/") || type.StartsWith("video/"))
            {
                validTypes.Add(type);
            }
        }

        return validTypes.ToArray();
    }

    public static async void HandleUriResult(Context context, Uri[] uris, MediaInteractionRequestEventArgs args, bool removeFile = false)
    {
        // A null or empty URI array returns without calling OnSuccess.
        if ((uris == null) || (uris.Length == 0))
        {
            return;
        }

        List<MediaInteractionPickedResult> result = [];

        foreach (Uri uri in uris)
        {
            var mediaFile = GetFileFromUri(uri);
            // URIs that cannot be opened are skipped, so OnSuccess may receive fewer items than
            // URIs, or none.
            if (mediaFile != null)
            {
                byte[] _bytes = null;
                // Both the content stream and the buffer are disposed once the whole file has been
                // copied into memory.
                await using (mediaFile.FileStream)
                await using (MemoryStream ms = new())
                {
                    await mediaFile.FileStream.CopyToAsync(ms);
                    _bytes = ms.ToArray();
                }

                var path = ImageUtils.GetImagePathFromResult(context, uri);
                var exif = GetExif(path);
                var filename = $"{DateTime.Now:ddMMYYYY}.{Path.GetExtension(path)}";
                try
                {
                    // The fallback name is kept only when taking the name from the path throws.
                    filename = Path.GetFileName(path);
                }
                catch { }

                MediaInteractionPickedResult trx = new()
                {
                    FileExt = Path.GetExtension(path),
                    Bytes = _bytes,
                    DateTime = exif?.DateTime ?? DateTime.Now,
                    MediaPickType = args != null ? args.AllowedTypes : MediaPickType.Image,
                    FileName = filename,
                };
                result.Add(trx);

                // This deletes the file at the resolved path and a file of the URI's last segment
                // name in the app's files directory. Deletion failures are ignored.
                if (removeFile)
                {
                    try
                    {
                        Java.IO.File file = new(path);
                        if (file.Exists())
                        {
                            file.Delete();
                        }
                        var realPath = Path.GetFileName(uri.Path);
                        Java.IO.File file2 = new(context.FilesDir, realPath);
                        if (file2.Exists())
                        {
                            file2.Delete();
                        }
                    }
                    catch { }
                }

                _bytes = null;
            }
        }

        MediaInteractionPickedEventArgs argsres = new()
        {
            Items = result.ToArray()
        };

        // OnSuccess is called once with all collected items.
        args?.OnSuccess?.Invoke(argsres);
    }

    public static async void HandleFileResult(FileResult result, MediaInteractionRequestEventArgs args)
    {
        // A null result, for example a cancelled pick, returns without calling OnSuccess.
        if(result == null) return;
        
        byte[] _bytes = null;
        await using (var stream = await result.OpenReadAsync())
        {
            await using MemoryStream ms = new();
            await stream.CopyToAsync(ms);
            _bytes = ms.ToArray();
        }

        // Unlike HandleUriResult, this also fills Location from EXIF.
        ExifData exif = GetExif(result.FullPath);
        var name = result.FileName;

        MediaInteractionPickedResult trx = new()
        {
            FileExt = Path.GetExtension(result.FullPath),
            Bytes = _bytes,
            DateTime = exif?.DateTime ?? DateTime.Now,
            MediaPickType = args != null ? args.AllowedTypes : MediaPickType.Image,
            Location = exif?.Location,
            FileName = name
        };

        MediaInteractionPickedEventArgs argsres = new()
        {
            Items = new[] { trx }
        };

        args?.OnSuccess?.Invoke(argsres);
    }

    /// <summary>
    /// Each part is read on its own, so a failure on one still lets the other fill. An absent or
    /// unparsable date leaves DateTime null, and callers then substitute the current time.
    /// </summary>
    private static ExifData GetExif(string path)
    {
        ExifInterface exif = new(path);
        ExifData exifData = new();

        try
        {
            var datetime = exif.GetAttribute(ExifInterface.TagDatetime);
            exifData.DateTime = DateTime.ParseExact(datetime, "yyyy:MM:dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }

        try
        {
            float[] coord = new float[2];
            // GetLatLong writes latitude then longitude into the array, and returns false when the
            // file has no GPS data, leaving Location null.
            if (exif.GetLatLong(coord))
            {
                exifData.Location = new(coord[0], coord[1]);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex);
        }

        return exifData;
    }
}

public class MediaFile
{
    public string MimeType { get; set; }
    public Stream FileStream { get; set; }
}

public class ExifData
{
    public DateTime? DateTime { get; set; }

    public Location Location { get; set; }
}
