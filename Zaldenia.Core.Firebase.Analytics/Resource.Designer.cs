namespace Zaldenia.Core.Firebase.Analytics;

public class Resource : _Microsoft.Android.Resource.Designer.Resource
{
}
