/*
 * Exposes the generated Android resource designer class under this library's namespace.
 */
namespace Zaldenia.Android.Base.Abstractions
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
        public Resource()
        {
            
        }
    }
}
