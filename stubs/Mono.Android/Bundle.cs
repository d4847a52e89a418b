// Stand-in for Android.OS.Bundle and IParcelable (Mono.Android): a key-value map that holds what is put in it.
namespace Android.OS
{
    public interface IParcelable { }

    public class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> _values = new();

        public void PutString(string key, string value) => _values[key] = value;
        public void PutLong(string key, long value) => _values[key] = value;
        public void PutDouble(string key, double value) => _values[key] = value;
        public void PutParcelableArray(string key, IParcelable[] value) => _values[key] = value;

        public string GetString(string key) => _values.GetValueOrDefault(key) as string;
        public long GetLong(string key) => _values.GetValueOrDefault(key) is long value ? value : 0;
        public ICollection<string> KeySet() => _values.Keys;
    }
}
