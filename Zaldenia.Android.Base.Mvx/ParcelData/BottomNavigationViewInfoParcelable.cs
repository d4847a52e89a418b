// ReSharper disable UnusedMember.Global

using Android.OS;
using Android.Runtime;
using Java.Interop;
using Object = Java.Lang.Object;

namespace Zaldenia.Android.Base.Mvx.ParcelData;

/// <summary>
/// Carries bottom navigation tab setup across Android process and state boundaries. Types travel as
/// assembly-qualified names and are resolved again on read.
/// </summary>
public class BottomNavigationViewInfoParcelable : Object, IParcelable
{
    public Type ViewModelType { get; init; }

    public Type ViewType { get; init; }

    public Type HostViewModelType { get; init; }

    public Type FragmentHostViewType { get; init; }

    /// <summary>
    /// Only Index can be changed after construction; the other properties are init-only.
    /// </summary>
    public int Index { get; set; }

    public int BottomNavigationViewId { get; init; }

    public int FragmentContentId { get; init; }

    public string Tag { get; init; }

    public int IsMenuItem { get; init; }

    /// <summary>
    /// Android looks up the static CREATOR field to rebuild instances, and this export provides the
    /// creator under that name.
    /// </summary>
    [ExportField("CREATOR")]
    public static BottomNavigationViewInfoParcelableCreator InitializeCreator()
    {
        return new BottomNavigationViewInfoParcelableCreator();
    }

    public BottomNavigationViewInfoParcelable()
    {
    }

    [System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage("Trimming", "IL2057", 
        Justification = "Type names are serialized/deserialized for Android Parcelable implementation. " +
                       "Types are preserved through view model registration.")]
    public BottomNavigationViewInfoParcelable(Parcel source)
    {
        var viewModelType = source.ReadString();
        var viewType = source.ReadString();
        var hostViewModelType = source.ReadString();
        var fragmentHostViewType = source.ReadString();

        // A null or empty name leaves the property null, which mirrors a null Type on write.
        // Type.GetType also returns null when the name cannot be resolved.
        if (!string.IsNullOrEmpty(viewModelType))
        {
            ViewModelType = Type.GetType(viewModelType);
        }

        if (!string.IsNullOrEmpty(viewType))
        {
            ViewType = Type.GetType(viewType);
        }

        if (!string.IsNullOrEmpty(hostViewModelType))
        {
            HostViewModelType = Type.GetType(hostViewModelType);
        }

        if (!string.IsNullOrEmpty(fragmentHostViewType))
        {
            FragmentHostViewType = Type.GetType(fragmentHostViewType);
        }

        Index = source.ReadInt();
        BottomNavigationViewId = source.ReadInt();
        FragmentContentId = source.ReadInt();
        Tag = source.ReadString();
        IsMenuItem = source.ReadInt();
    }

    public int DescribeContents()
    {
        // Zero means the parcel holds no file descriptors.
        return 0;
    }

    public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
    {
        // A null Type writes a null string, so it round-trips as null.
        dest.WriteString(ViewModelType?.AssemblyQualifiedName);
        dest.WriteString(ViewType?.AssemblyQualifiedName);
        dest.WriteString(HostViewModelType?.AssemblyQualifiedName);
        dest.WriteString(FragmentHostViewType?.AssemblyQualifiedName);

        dest.WriteInt(Index);
        dest.WriteInt(BottomNavigationViewId);
        dest.WriteInt(FragmentContentId);
        dest.WriteString(Tag);
        dest.WriteInt(IsMenuItem);
    }
}

public class BottomNavigationViewInfoParcelableCreator : Object, IParcelableCreator
{
    public Object CreateFromParcel(Parcel source)
    {
        // A null parcel yields null instead of an empty instance.
        return source == null ? null : new BottomNavigationViewInfoParcelable(source);
    }

    /// <summary>
    /// Android uses NewArray when it unparcels arrays of this type.
    /// </summary>
    public Object[] NewArray(int size)
    {
        return new BottomNavigationViewInfoParcelable[size];
    }
}
