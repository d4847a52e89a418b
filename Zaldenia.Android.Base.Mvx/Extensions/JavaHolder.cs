/*
 * Boxes any managed object inside a Java.Lang.Object, and Instance returns it unchanged.
 */
using Object = Java.Lang.Object;

namespace Zaldenia.Android.Base.Mvx.Extensions;

public class JavaHolder : Object
{
    public readonly object Instance;

    public JavaHolder(object instance) => Instance = instance;
}
