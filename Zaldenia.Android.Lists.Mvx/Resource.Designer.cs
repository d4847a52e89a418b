#pragma warning disable 1591

    namespace Zaldenia.Android.Lists.Mvx
    {
        // Aliases for Xamarin.Android.Design.Resource (for m2n users)
        public partial class Resource : global::_Microsoft.Android.Resource.Designer.Resource
        {
            
        }
    }
#pragma warning restore 1591
