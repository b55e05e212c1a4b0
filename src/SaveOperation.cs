/*
 * Writes the target's document under an exclusive job lock when there are changes, then returns
 * this operation.
 */
using System.Threading.Tasks;

internal partial class SaveOperation
{
    internal async Task<SaveOperation> SaveAsync(UiJob job)
    {
        var target = GetTarget();
        if (hasChanges)
        {
            await AsyncBridge.Await(job, job.BeginAsync(UiJob.LockMode.Exclusive));
            try
            {
                var document = target.TakeDocument();
                if (document is not null)
                {
                    await AsyncBridge.Await(job, document.WriteAsync(job));
                }
                // Complete is called even when TakeDocument yields null.
                Complete(document);
            }
            finally
            {
                // The lock is released even when writing throws.
                await AsyncBridge.Await(job, job.EndAsync());
            }
        }
        return this;
    }
}
