/*
 * These tests run the app's online code service client against a local server started in the same
 * process. The fixture starts that server on a free port and points QsOnlineManager's static and
 * instance URLs at it. It then runs the sign-in sequence once, keeping each result code and the
 * token for the tests to check. The tests reuse that signed-in singleton. The configuration and
 * report tests also set up SetupManager, so that ReportHelper sends through it.
 */
using System;
using System.Linq;
using System.Text;
using FENTETRO.Services;
using LocalServers;
using Xunit;

namespace NevoSmart.Tests
{
    /// <summary>
    /// The local QuickSet online replacement, started in this process, with the app's
    /// QsOnlineManager pointed at it and signed in as one tablet user.
    /// </summary>
    public class QsOnlineFixture : IDisposable
    {
        public const string OemId = "TestOEM";
        public const string ProductId = "NevoSmart";
        /// <summary>A user the server does not know yet: the tablet's id, new per run.</summary>
        public readonly string UserId = "tablet-" + Guid.NewGuid().ToString("N");

        public QuicksetOnlineServer Server { get; private set; }
        public string OnlineUrl { get; private set; }
        public string ReportingUrl { get; private set; }
        /// <summary>
        /// Result codes of the three sign-in calls; the tests read 0 as success.
        /// </summary>
        public int FirstSignIn { get; private set; }
        public int CreateResult { get; private set; }
        public int SignIn { get; private set; }
        public string Token { get; private set; }

        public QsOnlineFixture()
        {
            // A free port, so a LocalServers run on this machine does not get in the way.
            Server = new QuicksetOnlineServer(0);
            Server.Start();
            OnlineUrl = Server.Address + "/QuicksetService";
            ReportingUrl = Server.Address + "/ReportingService";
            // ProbeUrl is static and the other URLs belong to the shared Instance, so every test
            // in the process talks to this server.
            QsOnlineManager.ProbeUrl = Server.Address;
            QsOnlineManager.Instance.QuicksetUrl = OnlineUrl;
            QsOnlineManager.Instance.ReportingUrl = ReportingUrl;

            // As SetupManager opens its session: sign in, create the user when it is not known yet.
            string rc;
            // The order matters: the first sign-in fails for the new user, CreateUser registers
            // it, and the second sign-in succeeds. The token is the rc left by that last call.
            FirstSignIn = QsOnlineManager.Instance.AuthenticateUser(OemId, UserId, out rc);
            CreateResult = QsOnlineManager.Instance.CreateUser(OemId, ProductId, UserId, out rc);
            SignIn = QsOnlineManager.Instance.AuthenticateUser(OemId, UserId, out rc);
            Token = rc;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// QsOnlineManager against the local QuickSet online server; configurations and reports through
    /// ReportHelper, as OnlineHelper sends them.
    /// </summary>
    public class QsOnlineTests : IClassFixture<QsOnlineFixture>
    {
        private readonly QsOnlineFixture _fixture;

        public QsOnlineTests(QsOnlineFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void SignInCreatesTheUnknownUserThenAuthenticates()
        {
            Assert.NotEqual(0, _fixture.FirstSignIn);
            Assert.Equal(0, _fixture.CreateResult);
            Assert.Equal(0, _fixture.SignIn);
            Assert.False(string.IsNullOrEmpty(_fixture.Token));
        }

        [Fact]
        public void PicksAreTheCodesetBinary()
        {
            byte[] data;
            // Returns 0 for a known codeset. The asserts fix the layout: four ASCII bytes, the
            // codeset name at offset 5, byte 10 equal to 66, and 11 + 66 bytes in all.
            Assert.Equal(0, QsOnlineManager.Instance.GetCodeData("T", "T0812", out data));
            Assert.Equal("QSCB", Encoding.ASCII.GetString(data, 0, 4));
            Assert.Equal("T0812", Encoding.ASCII.GetString(data, 5, 5));
            Assert.Equal(66, data[10]);
            Assert.Equal(11 + 66, data.Length);

            // An unknown codeset gives a non-zero code and no data.
            Assert.NotEqual(0, QsOnlineManager.Instance.GetCodeData("T", "T9999", out data));
            Assert.Null(data);
        }

        // Configurations and reports go as the app sends them: ReportHelper, through SetupManager's session.
        private static void UseSetupManager(QsOnlineFixture fixture)
        {
            // SetupManager is a singleton that ReportHelper calls go through, so each test that
            // uses them sets it up first.
            SetupManager setup = SetupManager.Singleton;
            setup.OEMId = QsOnlineFixture.OemId;
            setup.ProductCode = QsOnlineFixture.ProductId;
            setup.UserId = fixture.UserId;
            setup.OnlineURL = fixture.OnlineUrl;
            setup.ReportingURL = fixture.ReportingUrl;
        }

        [Fact]
        public void StoredConfigurationReadsBack()
        {
            UseSetupManager(_fixture);
            // The mail's letter case differs between the store and the reads, yet all of them
            // match. A null label and "backup" are kept as separate slots.
            Assert.True(FENTETRO.Nevo.Helpers.ReportHelper.StoreUserConfiguration("User@Example.org", "<Configuration><Room Name=\"Living\"/></Configuration>", null));
            Assert.True(FENTETRO.Nevo.Helpers.ReportHelper.StoreUserConfiguration("user@example.org", "<Configuration/>", "backup"));

            byte[] read;
            Assert.True(SetupManager.Singleton.GetUserConfigurationOnline("user@example.org", null, out read));
            Assert.Equal("<Configuration><Room Name=\"Living\"/></Configuration>", Encoding.UTF8.GetString(read));
            Assert.True(SetupManager.Singleton.GetUserConfigurationOnline("USER@example.org", "backup", out read));
            Assert.Equal("<Configuration/>", Encoding.UTF8.GetString(read));
            // A mail with nothing stored reads back false.
            Assert.False(SetupManager.Singleton.GetUserConfigurationOnline("nobody@example.org", null, out read));
        }

        [Fact]
        public void ReportsAreKept()
        {
            UseSetupManager(_fixture);
            Assert.True(FENTETRO.Nevo.Helpers.ReportHelper.SubmitSystemInfo("user@example.org", "5c:31:3e:00:12:7f", "", "127.0.0.1", 1, "4.4.2", "S1", "U1", "Tab", "1280x800"));

            // The server keeps every report, so Last takes the newest SystemInfo among any sent
            // earlier in the run.
            QuicksetOnlineServer.Report report = _fixture.Server.Reports.Last(r => r.ReportType == "SystemInfo");
            Assert.Equal("user@example.org", report.ReportId);
            Assert.Equal("5c:31:3e:00:12:7f", report.BlasterId);
            Assert.Contains("Screen=\"1280x800\"", Encoding.UTF8.GetString(report.Data));
            // The report is filed under the session's OemId/UserId.
            Assert.Equal(QsOnlineFixture.OemId + "/" + _fixture.UserId, report.User);
        }

        [Fact]
        public void CallWithoutSignInIsRefused()
        {
            // A manager that never signed in refuses before calling out.
            QsOnlineManager fresh = (QsOnlineManager)Activator.CreateInstance(typeof(QsOnlineManager), true);
            fresh.QuicksetUrl = _fixture.OnlineUrl;
            fresh.ReportingUrl = _fixture.ReportingUrl;
            string[] brands;
            Assert.Throws<ApplicationException>(() => fresh.GetBrands("En", 1, "T", 0, 10, out brands));
        }

        [Fact]
        public void GetSoftwareVersion()
        {
            // The version details come back for the product name given.
            SoftwareVersion version = QsOnlineManager.Instance.GetSoftwareVersion(_fixture.OnlineUrl, "NevoSmart");
            Assert.Equal(0, version.ResultCode);
            Assert.Equal(24, version.VersionCode);
            Assert.Equal("2.4.0", version.VersionName);
        }
    }
}
