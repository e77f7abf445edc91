/*
 * Starts one in-process companion host and the app's service managers once per class, when the
 * static Blasters field is first read. The tests then check code database lookups, codeset
 * download and IR sending against that shared setup. The companion writes each IR send to the temp
 * log in IrLog, which the send test reads back.
 */
using System;
using System.IO;
using Android.App;
using Android.Runtime;
using FENTETRO.NevoCommon;
using FENTETRO.Services;
using Xunit;

namespace NevoSmart.Tests
{
    // The companion service as the app joins it: JavaServicesManager binds it, SetupManager searches its
    // code database, BlasterManager downloads codesets to the blaster and sends IR through it.
    public class CompanionTests
    {
        /// <summary>
        /// Must be declared before Blasters: static initializers run in textual order, and Start
        /// passes IrLog to the host.
        /// </summary>
        static readonly string IrLog = Path.Combine(Path.GetTempPath(), "nevo-companion-" + Guid.NewGuid().ToString("N") + ".log");
        static readonly BlasterManager Blasters = Start();

        static BlasterManager Start()
        {
            // The loop never breaks, so when several ancestors contain the project, the highest
            // one found last wins.
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "FENTETRO.Nevo", "Resources")))
                    StandInHost.AppDirectory = Path.Combine(dir.FullName, "FENTETRO.Nevo");
            CompanionService.CompanionHost.Start("com.fentetro.companion", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "codes.txt"), IrLog);
            var app = new Application();
            // As NevoSmartApplication.ApplicationInit does.
            JavaServicesManager.InitJavaServicesManager(app);
            SetupManager setup = SetupManager.Singleton;
            setup.Language = "En";
            // The encryption vector is read from the app's own resources and set before any
            // codeset is downloaded.
            setup.EncryptionVector = app.Resources.GetString(FENTETRO.Nevo.Resource.String.Encryption_IV);
            // A failure here is thrown from the type initializer, failing every test in the class.
            Assert.True(BlasterManager.Singleton.SelectBlaster("LOCALIR", true));
            return BlasterManager.Singleton;
        }

        [Fact]
        public void BrandsAndCodesetsComeFromTheCodeDatabase()
        {
            Assert.Contains("Samsung", SetupManager.Singleton.GetBrands("T"));
            Assert.Contains("T0054", SetupManager.Singleton.GetCodesetsByBrand("T", "Samsung"));
        }

        [Fact]
        public void DownloadedCodesetIsOnTheBlasterAndItsKeysAreSent()
        {
            Assert.Equal(ServiceResult.Success, Blasters.DownloadCodeset("T0054"));
            Assert.True(Blasters.HasCodeset("T0054"));
            // Sends key 1 with duration 300. The companion's log must then name the codeset.
            Assert.Equal(ServiceResult.Success, Blasters.SendIR("T0054", 1, 300));
            Assert.Contains("T0054", File.ReadAllText(IrLog));
        }

        [Fact]
        public void UnknownCodesetIsRefused()
        {
            // An unknown codeset must fail to download and must leave nothing on the blaster.
            Assert.NotEqual(ServiceResult.Success, Blasters.DownloadCodeset("T9999"));
            Assert.False(Blasters.HasCodeset("T9999"));
        }
    }
}
