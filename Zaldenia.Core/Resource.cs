/*
 * Exposes the Android resource designer class under the core namespace.
 */
namespace Zaldenia.Core
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource { }

}
