// Stand-in for the enum of the package System.Security.Cryptography.ProtectedData (Windows DPAPI),
// beside the stand-in ProtectedData.
namespace System.Security.Cryptography
{
    /// <summary>
    /// Who may unprotect a blob
    /// </summary>
    public enum DataProtectionScope
    {
        /// <summary>
        /// Only the user who protected it
        /// </summary>
        CurrentUser = 0,
    }
}
