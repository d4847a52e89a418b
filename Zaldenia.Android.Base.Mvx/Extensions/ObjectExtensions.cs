using System;
using Object = Java.Lang.Object;

namespace Zaldenia.Android.Base.Mvx.Extensions;

public static class ObjectExtensions
{
    /// <summary>
    /// Converts Java object to C# object
    /// Will dispose the Java object after converting - cannot be reused.
    /// </summary>
    /// <param name="value">Java object created with .ToJavaObject</param>
    /// <typeparam name="TObject">C# type</typeparam>
    /// <exception cref="InvalidOperationException"></exception>
    public static TObject? FromJavaObject<TObject>(this Object? value)
    {
        // A null input returns the default value instead of throwing.
        if (value is null)
        {
            return default;
        }

        if (value is not JavaHolder)
        {
            throw new InvalidOperationException(
                "Unable to convert to C# object. Only Java.Lang.Object created with .ToJavaObject() can be converted.");
        }

        // The wrapper is disposed even when the cast fails, so it is always consumed.
        try
        {
            return (TObject?)((JavaHolder)value).Instance;
        }
        finally
        {
            value.Dispose();
        }
    }

    /// <summary>
    /// Converts C# object to JavaObject
    /// </summary>
    /// <param name="value">C# object</param>
    public static Object? ToJavaObject<TObject>(this TObject value)
    {
        // Only null references give null; value types, including zero, are always wrapped.
        if (ReferenceEquals(value, default(TObject)) &&
            !typeof(TObject).IsValueType)
        {
            return default;
        }

        return new JavaHolder(value);
    }
}
