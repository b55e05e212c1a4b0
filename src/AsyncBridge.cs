using System;
using System.Diagnostics;
using System.Threading.Tasks;

/// <summary>
/// Joins the tasks of UI jobs. Everything runs on the calling thread, so awaiting a task under a
/// job is awaiting it, and blocking on it is safe once its delegate has run.
/// </summary>
internal static class AsyncBridge
{
    internal static Task AwaitJob(UiJob job, Task task) => task;
    internal static Task Await(UiJob job, Task task) => task;
    internal static Task<T> Await<T>(UiJob job, Task<T> task) => task;
    internal static T Wait<T>(UiJob job, Task<T> task) => Block(task);
    internal static Task<T> InvokeFuncAsync<T>(object dispatcher, Task<T> task) => task;
    internal static Task Run(UiJob job, Task task) => task;
    internal static Task<T> Run<T>(UiJob job, Task<T> task) => task;
    internal static Task<T> Run<T>(object context, Task<T> task) => task;
    internal static T Run<T>(Task<T> task) => Block(task);
    internal static Task CompletedTask => Task.CompletedTask;
    internal static Task WithOwner(object owner, Task task) => task;
    internal static Task<T> WithOwner<T>(object owner, Task<T> task) => task;

    /// <summary>
    /// The job's pending work, which has always run by the time it is asked for.
    /// </summary>
    internal static Task Job => Task.CompletedTask;
    internal static Task DoAsync(this Task task) => task;

    /// <summary>
    /// The message of the exception that was really thrown, under any wrapping.
    /// </summary>
    internal static string GetMessage(Exception exception)
    {
        while ((exception is AggregateException || exception is System.Reflection.TargetInvocationException) && exception.InnerException != null)
            exception = exception.InnerException;
        return exception.Message;
    }

    /// <summary>
    /// Blocks until the task ends and returns its result, rethrowing its own exception.
    /// </summary>
    internal static T Block<T>(Task<T> task)
    {
        return task.GetAwaiter().GetResult();
    }

    /// <summary>
    /// Watches a task that nobody awaits, so that its failure is reported rather than lost.
    /// </summary>
    internal static void Observe(Task task)
    {
        task.ContinueWith(t => Trace.TraceError(t.Exception.ToString()), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
    }

    // ---- Entries of the views.

    internal static Task Wrap(UiJob job, Task task) => task;
    internal static Task<T> Wrap<T>(UiJob job, Task<T> task) => task;
    internal static Task<T> Detach<T>(Task<T> task) => task;
    internal static Task<T> FromResult<T>(T value) => Task.FromResult(value);
    internal static void Wait(UiJob job, Task task) => task.GetAwaiter().GetResult();
    // The panes' code runs one body for both ways it is called, whether or not it may wait.
    internal static Task RunAsync(bool isAsync, Task task) => task;
    internal static Task<T> RunAsync<T>(bool isAsync, Task<T> task) => task;


    // ---- Entries of the menus.

    internal static Task<T> Track<T>(UiJob job, Task<T> task) => task;
    internal static void Observe(bool continueOnCapturedContext, Task task) => Observe(task);

    // ---- Entries of the editors.

    internal static Task Completed => Task.CompletedTask;
    internal static Task Complete => Task.CompletedTask;
    internal static Task Track(UiJob job, Task task) => task;
    internal static Task<T> TrackResult<T>(UiJob job, Task<T> task) => task;
    internal static Task _ContinueWithResult(UiJob job, Task task) => task;
    internal static void _Observe(bool continueOnCapturedContext, Task task) => Observe(task);

    // ---- Entries of the shape editors and form controls.

    internal static Task<T> Join<T>(UiJob job, Task<T> task) => task;
    internal static Task Join(UiJob job, Task task) => task;
    internal static Task Attach(UiJob job, Task task) => task;
    internal static Task<T> ResultOf<T>(T value) => Task.FromResult(value);

    // ---- Entries of the pointer's trackers and the job runner.

    internal static Task<T> Wrap<T>(Task<T> task) => task;
    internal static Task<T> WrapResult<T>(UiJob job, Task<T> task) => task;
    internal static Task<T> RunAsync<T>(UiJob job, Task<T> task) => task;

    /// <summary>
    /// One step of a hand-built state machine of an async stub: the first starts the body and, while
    /// it runs, waits for it; the step after it ends completes the builder.
    /// </summary>
    internal static void Step<TMachine>(ref TMachine machine, ref System.Runtime.CompilerServices.AsyncTaskMethodBuilder builder, ref System.Runtime.CompilerServices.TaskAwaiter awaiter, ref int state, Func<Task> body)
        where TMachine : System.Runtime.CompilerServices.IAsyncStateMachine
    {
        try
        {
            if (state == -1)
            {
                awaiter = body().GetAwaiter();
                state = 0;
                if (!awaiter.IsCompleted)
                {
                    builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
                    return;
                }
            }
            awaiter.GetResult();
            builder.SetResult();
        }
        catch (Exception e)
        {
            builder.SetException(e);
        }
    }
}
