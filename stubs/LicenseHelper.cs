// Stand-in for the maker's licence check, which can't be had: it finds no licence and refuses, always.
// There is no key, setting or bypass that makes it pass.
using System.ComponentModel;

internal static class LicenseHelper
{
    // Refuses: no licence is ever found.
    internal static void Verify()
    {
        throw new LicenseException(typeof(UiUtility), null, "No licence for this product was found.");
    }
}
