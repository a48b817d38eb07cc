// Stand-in for Android.Gms.Tasks of the Play services bindings: a finished task and its completion listener, and Android.Gms.Extensions' AsAsync to await it.
using System.Threading;
using Android.Gms.Tasks;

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

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        // done when the task's completion listener runs; a failed task throws
        public static System.Threading.Tasks.Task AsAsync(this Task task)
        {
            var listener = new AwaitableListener();
            task.AddOnCompleteListener(listener);
            return listener.Completion.Task;
        }

        private class AwaitableListener : Java.Lang.Object, IOnCompleteListener
        {
            public System.Threading.Tasks.TaskCompletionSource<bool> Completion { get; } = new System.Threading.Tasks.TaskCompletionSource<bool>();

            public void OnComplete(Task task)
            {
                if (task.IsSuccessful)
                {
                    Completion.SetResult(true);
                }
                else
                {
                    Completion.SetException(new System.InvalidOperationException("The task failed."));
                }
            }
        }
    }
}
