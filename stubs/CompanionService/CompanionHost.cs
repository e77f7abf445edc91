// Replacement of the companion Java service as an installed package: loads the code database and
// registers the IBlaster, IQuickset and setup binders with the Android stand-in's service
// registry under the service's package name, one per interface (the app binds each with the
// interface descriptor as the Intent action).
using System;
using System.IO;
using Android.Runtime;

namespace CompanionService
{
    public static class CompanionHost
    {
        /// <summary>
        /// The app wants the service at version 22 or later (SplashScreenActivity).
        /// </summary>
        public const int VersionCode = 22;
        public const string VersionName = "2.2";
        public const string DataFileName = "codes.txt";
        public const string IRLogFileName = "ir.log";

        /// <summary>
        /// Starts the service under packageName (the app's JavaServicePackageName). dataFile
        /// defaults to codes.txt beside this assembly, irLogFile to ir.log in the working folder;
        /// the IR log is appended to.
        /// </summary>
        public static Companion Start(string packageName, string dataFile = null, string irLogFile = null)
        {
            if (string.IsNullOrEmpty(dataFile))
            {
                dataFile = Path.Combine(Path.GetDirectoryName(typeof(CompanionHost).Assembly.Location), DataFileName);
            }
            if (string.IsNullOrEmpty(irLogFile))
            {
                irLogFile = Path.Combine(Directory.GetCurrentDirectory(), IRLogFileName);
            }

            Companion service = new Companion(CodeDatabase.Load(dataFile), irLogFile);
            foreach (ServiceBinder binder in new ServiceBinder[] { new BlasterBinder(service), new QuicksetBinder(service), new SetupBinder(service) })
            {
                StandInHost.RegisterService(packageName, binder.Descriptor, binder, VersionCode, VersionName);
            }
            return service;
        }

        public static void Stop(string packageName)
        {
            StandInHost.UnregisterService(packageName, BlasterBinder.DESCRIPTOR);
            StandInHost.UnregisterService(packageName, QuicksetBinder.DESCRIPTOR);
            StandInHost.UnregisterService(packageName, SetupBinder.DESCRIPTOR);
        }
    }
}
