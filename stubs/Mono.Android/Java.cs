// Stand-in for the Java side of Mono.Android (Java.Lang, Java.Util): plain managed objects, no JVM.
namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

        public IntPtr Handle => IntPtr.Zero;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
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

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }
}

namespace _Microsoft.Android.Resource.Designer
{
    /// <summary>Base of the per-project Resource classes that the Android build generates.</summary>
    public class Resource { }
}
