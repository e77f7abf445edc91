/*
 * Answers whether an Android package is installed, and optionally whether its version code reaches
 * a minimum, by asking the context's PackageManager for its PackageInfo. Both overloads catch and
 * log every exception and report false, so callers get a plain yes or no.
 */
using System;
using Android.Content;
using Android.Content.PM;

using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Helpers
{
    class AndroidPackageManager
    {
        #region Constants
        public const int MinimumQuicksetSDKVersionCode = 22;
        #endregion

        #region Public
        /// <summary>
        /// Returns true only when the PackageManager exists and GetPackageInfo yields info. A
        /// package that is not installed makes GetPackageInfo throw NameNotFoundException, which is
        /// logged and ends in false.
        /// </summary>
        public static bool IsPackageInstalled(Context context, string package)
        {
            Debug.WriteLine("Checking PACKAGE: " + package);
            try
            {
                PackageManager pm = context.PackageManager;
                if (pm != null && pm.GetPackageInfo(package, 0) != null)
                {
                    return true;
                }
            }
            catch (PackageManager.NameNotFoundException e2)
            {
                Debug.DebugWriteLine(e2.ToString());
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }
            Debug.WriteLine("PACKAGE: " + package + " is NOT installed");

            return false;
        }

        public static bool IsPackageInstalled(Context context, string package, int miniVersioncode)
        {
            Debug.WriteLine("Checking PACKAGE: " + package);
            try
            {
                PackageManager pm = context.PackageManager;
                if (pm != null)
                {
                    PackageInfo pi = pm.GetPackageInfo(package, 0);
                    if (pi != null)
                    {
                        // Example: with miniVersioncode 22, an installed VersionCode of 21 logs
                        // the mismatch. It then falls through to the not-installed log and a false
                        // result, exactly as an absent package would.
                        if (pi.VersionCode >= miniVersioncode)
                        {
                            Debug.WriteLine("PACKAGE: " + package + " is installed");
                            return true;
                        }
                        else
                        {
                            Debug.WriteLine("PACKAGE: " + package + " is " + pi.VersionCode + ", but " + miniVersioncode + " is required!");
                        }
                    }
                }
            }
            catch (PackageManager.NameNotFoundException e2)
            {
                Debug.DebugWriteLine(e2.ToString());
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }
            Debug.WriteLine("PACKAGE: " + package + " is NOT installed");

            return false;
        }
        #endregion
    }


}
