// Stand-in for Android.Runtime.JavaList of Xamarin.Android: the list that Firestore array fields come as.
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
    public class JavaList : Java.Lang.Object, IEnumerable
    {
        private readonly List<Java.Lang.Object> items = new List<Java.Lang.Object>();

        public void Add(Java.Lang.Object item)
        {
            items.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
