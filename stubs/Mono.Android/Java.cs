// Stand-in for the Java side of Mono.Android (Java.Lang, Java.IO, Java.Util, Java.Interop): plain managed objects, no JVM.
namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        /// <summary>
        /// Always zero in this stub, whereas Mono.Android gives the JNI reference of the object's
        /// Java peer.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public class Throwable(string message = null) : System.Exception(message);
    public class Exception(string message = null) : Throwable(message);
    public class RuntimeException(string message = null) : Exception(message);
    public class IllegalStateException(string message = null) : RuntimeException(message);
    public class IllegalArgumentException(string message = null) : RuntimeException(message);
    public class NullPointerException(string message = null) : RuntimeException(message);

    public sealed class String(string value) : Object
    {
        public override string ToString() => value;
    }
}

namespace Java.IO
{
    public class IOException(string message = null) : Java.Lang.Exception(message);

    /// <summary>A file on this machine's disk.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path) => Path = System.IO.Path.GetFullPath(path);
        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child)) { }

        public string Path { get; }
        public string AbsolutePath => Path;
        public string Name => System.IO.Path.GetFileName(Path);
        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        public bool Delete()
        {
            // Only plain files are deleted here, while Java's delete also removes an empty
            // directory.
            if (!System.IO.File.Exists(Path))
                return false;
            System.IO.File.Delete(Path);
            return true;
        }

        /// <summary>
        /// Ignores its argument and only reports whether the path exists; Java's setReadable
        /// changes the permission and returns whether that worked.
        /// </summary>
        public bool SetReadable(bool readable) => Exists();

        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            var folder = directory?.Path ?? System.IO.Path.GetTempPath();
            Directory.CreateDirectory(folder);
            var path = System.IO.Path.Combine(folder, prefix + Guid.NewGuid().ToString("N")[..12] + (suffix ?? ".tmp"));
            System.IO.File.WriteAllBytes(path, []);
            return new File(path);
        }

        public override string ToString() => Path;
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language) => Language = language;

        /// <summary>The device's language, taken from the machine's culture.</summary>
        public static Locale Default { get; set; } = new Locale(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);

        public string Language { get; }
    }
}

namespace Java.Interop
{
    /// <summary>Marks a static method whose result Java reads as a field (a Parcelable's CREATOR).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportFieldAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }
}

namespace _Microsoft.Android.Resource.Designer
{
    /// <summary>Base of the per-project Resource classes that the Android build generates.</summary>
    public class Resource { }
}
