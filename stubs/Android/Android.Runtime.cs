// Stand-in for Android.Runtime.JavaList of Xamarin.Android: the list that Firestore array fields come as.
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
    public class JavaList : Java.Lang.Object, IList
    {
        private readonly List<Java.Lang.Object> items = new List<Java.Lang.Object>();

        public object this[int index] { get => items[index]; set => items[index] = ToJava(value); }
        public int Count => items.Count;
        public bool IsFixedSize => false;
        public bool IsReadOnly => false;
        public bool IsSynchronized => false;
        public object SyncRoot => this;

        public int Add(object value)
        {
            items.Add(ToJava(value));
            return items.Count - 1;
        }

        public void Clear() => items.Clear();
        public bool Contains(object value) => items.Contains(ToJava(value));
        public int IndexOf(object value) => items.IndexOf(ToJava(value));
        public void Insert(int index, object value) => items.Insert(index, ToJava(value));
        public void Remove(object value) => items.Remove(ToJava(value));
        public void RemoveAt(int index) => items.RemoveAt(index);
        public void CopyTo(System.Array array, int index) => ((ICollection)items).CopyTo(array, index);
        public IEnumerator GetEnumerator() => items.GetEnumerator();

        private static Java.Lang.Object ToJava(object value)
        {
            return value is string text ? text : (Java.Lang.Object)value;
        }
    }
}
