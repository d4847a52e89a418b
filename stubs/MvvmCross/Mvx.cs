// Stand-in for MvvmCross's static entry point (MvvmCross.Mvx): holds the IoC provider.
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider { get; internal set; }
    }
}

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message) : base(message) { }
        public MvxException(string messageFormat, params object[] messageFormatArguments) : base(string.Format(messageFormat, messageFormatArguments)) { }
        public MvxException(Exception innerException, string message) : base(message, innerException) { }
    }
}
