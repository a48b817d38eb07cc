// Stand-in for java.util.HashMap of Xamarin.Android: the map of fields handed to Firestore.
using System.Collections.Generic;

namespace Java.Util
{
    public class HashMap : Java.Lang.Object
    {
        internal Dictionary<string, Java.Lang.Object> Entries { get; } = new Dictionary<string, Java.Lang.Object>();

        public void Put(Java.Lang.Object key, Java.Lang.Object value)
        {
            Entries[key.ToString()] = value;
        }
    }
}
