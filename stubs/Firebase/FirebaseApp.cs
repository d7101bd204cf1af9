// Stand-in for the Firebase Unity SDK core (Firebase namespace): FirebaseApp's dependency check, FirebaseException, and tasks that are already complete when returned.
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus { Available, UnavailableOther }

    public class FirebaseException : Exception
    {
        public int ErrorCode { get; }
        public FirebaseException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
    }

    public class FirebaseApp
    {
        public static FirebaseTask<DependencyStatus> CheckAndFixDependenciesAsync() => new FirebaseTask<DependencyStatus>(() => DependencyStatus.Available);
    }

    // A task that is complete when returned; ContinueWith(action) runs the action at once on the caller's thread
    // (as ExecuteSynchronously), so callers' continuations touch Unity objects on the main thread.
    public class FirebaseTask : Task
    {
        internal FirebaseTask(Action a) : base(a) { RunSynchronously(TaskScheduler.Default); }
        public new Task ContinueWith(Action<Task> a) => base.ContinueWith(a, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
    }

    public class FirebaseTask<T> : Task<T>
    {
        internal FirebaseTask(Func<T> f) : base(f) { RunSynchronously(TaskScheduler.Default); }
        public new Task ContinueWith(Action<Task<T>> a) => base.ContinueWith(a, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
    }

    internal static class StandInNet
    {
        internal static bool Online => Application.internetReachability != NetworkReachability.NotReachable;
        static void Check(int code) { if (!Online) throw new FirebaseException(code, "A network error has occurred (no internet connection)."); }
        internal static FirebaseTask<T> Run<T>(int netCode, Func<T> f) => new FirebaseTask<T>(() => { Check(netCode); return f(); });
        internal static FirebaseTask Run(int netCode, Action a) => new FirebaseTask(() => { Check(netCode); a(); });
    }
}
