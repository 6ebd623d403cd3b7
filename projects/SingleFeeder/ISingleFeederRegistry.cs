using Microsoft.Win32;
using System;
using System.Threading;

namespace SingleFeeder
{
    /// <summary>
    /// Registry lookups for the install paths and client settings.
    /// </summary>
    public interface ISingleFeederRegistry
    {
        //Check
        bool Check();
        /// <summary>
        /// The Admin variant is a separate check from Check.
        /// </summary>
        bool CheckAsAdmin();

        //helper
        int GetFrameMakerClientPort(int standardPort);
        string GetMainAppPath();
        string GetFrameMakerPath();
        string GetWordAddInPath();
        string GetSettingsPath();
        string GetMainSettingsPath();
    }

    public static class SingleFeederRegistryExtensions
    {
        /// <summary>
        /// Check; if that was because registry settings could not be read/set, try again as admin.
        /// </summary>
        public static void CheckOrRetryAsAdmin(this ISingleFeederRegistry registry)
        {
            if (!registry.Check())
            {
                AppDomain.CurrentDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
                // SetPrincipalPolicy must run before Thread.CurrentPrincipal is read,
                // otherwise the principal is not a WindowsPrincipal and this cast throws.
                var principal = (System.Security.Principal.WindowsPrincipal)Thread.CurrentPrincipal;
                if (principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator))
                {
                    // if this does not work, windows errors are shown
                    registry.CheckAsAdmin();
                }
            }
        }
    }
}
