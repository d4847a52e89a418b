/*
 * Adds a public parameterless constructor to the partial Resource class.
 */
namespace Zaldenia.Android.Modules.Notifications
{
    public partial class Resource
    {
        public Resource()
	    { }
    }
}
