namespace Zaldenia.Core.SignalR {
	public class Resource : _Microsoft.Android.Resource.Designer.Resource {
		public Resource () : base ()
		{
		}
	}
}
