using System;
using System.Threading.Tasks;

/// <summary>
/// The password UI of an unprotect: the password to try, and Cancel, which the work sets when
/// the password does not fit.
/// </summary>
internal sealed class ProtectuserInterface
{
    private readonly string password;

    internal ProtectuserInterface(string password)
    {
        this.password = password;
    }

    internal string GetPassword() { return password; }

    internal bool Cancel { get; set; }

    /// <summary>
    /// Runs the work with this password; true when the work kept it.
    /// </summary>
    internal bool Run(UiJob job, object key, Func<UiJob, object, ProtectuserInterface, Task> work)
    {
        work(job, key, this).GetAwaiter().GetResult();
        return !Cancel;
    }
}
