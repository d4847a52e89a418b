/*
 * Turns a cache file name written by QueryStorageService.DoAdd
 * (prefix_base64key_ticks_version.Json) back into its key, expiry and app version.
 */
using global::System;
using global::System.IO;
using global::System.Text;
namespace Zaldenia.Core.ApiBase.BL;

public class FileEntry
{
    public FileEntry(FileInfo file)
    {
        try
        {
            File = file;
            // Splitting on '_' gives prefix, key, ticks and version in that order. The key's '-'
            // is turned back into '/', undoing the swap DoAdd makes because '/' is a path
            // separator.
            string[] parts = file.Name.Replace(".Json", string.Empty).Split('_');
            Key = Encoding.UTF8.GetString(Convert.FromBase64String(parts[1].Replace('-', '/')));
            ExpiresAt = new(long.Parse(parts[2]));
            if (parts.Length > 3)
                AppVersion = parts[3];
        }
        catch (Exception)
        {
            // On any parse failure the file is deleted, ExpiresAt becomes MinValue so IsExpired is
            // true, and Key stays null, so QueryStorageService.Remove ignores the entry.
            System.IO.File.Delete(file.FullName);
            ExpiresAt = DateTime.MinValue;
        }
    }

    public FileEntry(FileInfo file, byte[] bytes) : this(file) => Bytes = bytes;

    public byte[] Bytes { get; private set; }

    public string Key { get; }

    public DateTime ExpiresAt { get; }

    public string AppVersion { get; }

    public bool IsExpired => DateTime.Now >= ExpiresAt;

    public FileInfo File { get; }
}
