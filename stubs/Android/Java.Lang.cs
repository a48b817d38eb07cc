// Stand-in for the Java.Lang bindings of Xamarin.Android: the base object and strings.
namespace Java.Lang
{
    /// <summary>
    /// Object here keeps .NET's ToString, so a non-String value prints its type name, whereas
    /// Xamarin.Android's calls Java's toString().
    /// </summary>
    public class Object
    {
        public static implicit operator Object(string value)
        {
            return value == null ? null : new String(value);
        }
    }

    public class String : Object
    {
        private readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }

        public override bool Equals(object obj)
        {
            return obj is String other && other.value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }
    }
}
