// Stand-in for Android.Gms.Tasks of the Play services bindings: a finished task and its completion listener.
using System.Threading;

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    public class Task : Java.Lang.Object
    {
        public bool IsSuccessful { get; }

        internal Task(bool isSuccessful)
        {
            IsSuccessful = isSuccessful;
        }

        // The work is done when the task is made; like Android's main looper, the listener runs later on the UI context if there is one.
        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            var context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(_ => listener.OnComplete(this), null);
            }
            else
            {
                listener.OnComplete(this);
            }
            return this;
        }
    }
}
