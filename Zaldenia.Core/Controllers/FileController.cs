/*
 * Stores byte arrays as files in one folder, named after a caller's key with ".jpg" appended to
 * every name. The folder is resolved once, created if needed and cached. Reads and saves swallow
 * exceptions and report failure as null or false.
 */
using System;
using System.IO;
using System.Linq;
using Zaldenia.Core.Attributes;
using Zaldenia.Core.Common;

namespace Zaldenia.Core.Controllers
{
    public static class FileController
    {

        #region Paths

        /// <summary>
        /// Example: "avatar" becomes avatar.jpg inside the storage folder; a blank name gives null.
        /// </summary>
        public static string GetFilePath(String fileName)
        {
            return string.IsNullOrWhiteSpace(fileName) ? null : Path.Combine(FileController.GetFileStorageFolder().FullName, fileName + ".jpg");
        }

        #endregion

        #region Reads

        public static byte[] GetFile(String fileName)
        {
            try
            {
                // A blank name returns null without touching the disk, and any read error, such as
                // a missing file, also yields null.
                return !string.IsNullOrWhiteSpace(fileName) ? File.ReadAllBytes(GetFilePath(fileName)) : null;
            }
            catch (Exception)
            {
                Debug.WriteLine("[FileController][GetFile] - Could not read file");
                return null;
            }
        }

        /// <summary>
        /// Saves a file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="bytes"></param>
        /// <returns>Returns True if the save succeeds and false if it doesnt.</returns>
        public static Boolean SaveFile(String fileName, byte[] bytes)
        {
            try
            {
                if (bytes == null || bytes.Length == 0) return false;

                // The old file is removed first. A blank name gets a null path from GetFilePath,
                // so WriteAllBytes throws and the method returns false.
                FileController.DeleteFile(fileName);
                File.WriteAllBytes(GetFilePath(fileName), bytes);
                return true;
            }
            catch
            {
                Debug.WriteLine("[FileController][SaveFile] - Could not save file");
            }
            return false;
        }

        public static void DeleteFile(String fileName)
        {
            // File.Delete does not throw for a file that does not exist, so deleting an absent
            // name does nothing; other IO errors reach the caller.
            if (!string.IsNullOrWhiteSpace(fileName)) File.Delete(FileController.GetFilePath(fileName));
        }

        #endregion

        /// <summary>
        /// Set on the first call to GetFileStorageFolder and reused afterwards.
        /// </summary>
        static DirectoryInfo StorageFolderInfo { get; set; }

        static DirectoryInfo GetFileStorageFolder()
        {
            if (FileController.StorageFolderInfo != null) return FileController.StorageFolderInfo;

            var documents = System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            // Path.Combine with a single argument returns it unchanged, so the root is the user
            // profile folder.
            var rootFolder = Path.Combine(documents);
            // On an Unknown platform, a subfolder named after the first module of the core, entry
            // or executing assembly is inserted below the profile folder.
            if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Unknown) {
                var assemblyName = (Modules.CoreAssembly ?? System.Reflection.Assembly.GetEntryAssembly() ?? System.Reflection.Assembly.GetExecutingAssembly()).GetModules().FirstOrDefault()?.Name;
                rootFolder = Path.Combine(rootFolder, assemblyName+"/");
            }

            // CreateDirectory also succeeds when the folder already exists, so later runs reuse
            // it.
            FileController.StorageFolderInfo = Directory.CreateDirectory(Path.Combine(rootFolder, "Files/"));

            Debug.WriteLine("Vault folder located at " + FileController.StorageFolderInfo.FullName);
            
            return FileController.StorageFolderInfo;
        }

    }
}
