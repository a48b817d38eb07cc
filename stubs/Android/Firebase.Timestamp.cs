// Stand-in for Firebase.Timestamp of the Firebase bindings: a point in time in seconds.
namespace Firebase
{
    public class Timestamp : Java.Lang.Object
    {
        public long Seconds { get; }

        public Timestamp(long seconds)
        {
            Seconds = seconds;
        }
    }
}
