/*
 * A wizard step that waits for a portal to pair over BLE and reports the result once through
 * PortalPaired. StartPairing asks the active view to scan, starts a busy animation and starts an
 * 8-second timer. Until that timer fires, _pairing is false and the PortalReady and failure
 * callbacks return without doing anything. The first result after that clears _pairing, so later
 * callbacks are ignored until the flag is set again.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config.HomeControl;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Services;
using Error = FENTETRO.Services.Protocol.UAPIPacket.Error;
using FENTETRO.NevoCommon;

namespace FENTETRO.Nevo.Controls
{
    public class PairingPortal : ShortcutStepViewBase
    {
        public event BoolDelegate PortalPaired;

        private BusyAnimation _busy;
        System.Timers.Timer _timer;
        System.Timers.Timer _scan_timer;
        IRAccessoryWizardViewBase _view_base;

        /// <summary>
        /// Gates the pairing callbacks: it is set by StartScan and cleared by
        /// PortalPairedEventHandler.
        /// </summary>
        bool _pairing, _already_found;

        public PairingPortal(NevoTheme theme, FENTETRO.Nevo.Abstract.View.IRAccessoryWizardViewBase baseView, int width = 650, int height = 650)
            : base(width, height)
        {

			Text txthint1 = new Text(theme.GetFont(14), NevoResourceManager.GetString("PortalWizard_ConnectingHint1"));
			Text txthint2 = new Text(theme.GetFont(14), NevoResourceManager.GetString("PortalWizard_ConnectingHint2"));

			Add (this.CenterX - txthint1.CenterX, 0, txthint1);
			Add (this.CenterX - txthint2.CenterX, txthint1.Bottom + 5, txthint2);

			Panel graphicContainer = theme.CreatePortalGraphicBox(600, 400);
			Image  graphicContent = new Image(theme[NevoTheme.ImagePortal.pairing]);
			graphicContainer.Add(graphicContainer.CenterX - graphicContent.CenterX, graphicContainer.CenterY - graphicContent.CenterY, graphicContent);
			this.Add(CenterX - graphicContainer.CenterX, txthint2.Bottom + 40, graphicContainer);


			Text txtSearchHint = new Text(theme.GetFont(14), NevoResourceManager.GetString("PortalWizard_searching"));
			Add(this.CenterX - txtSearchHint.CenterX, graphicContainer.Bottom + 30, txtSearchHint);

            _busy = theme.CreateBusyAnimation();
            Add(this.CenterX - _busy.CenterX, txtSearchHint.Bottom + 5, _busy);
            _busy.Visible = false;
            _timer = new System.Timers.Timer();
            // A 30-second timer wired to BLEPairingTimeElapsed. It is stopped in PortalReady.
            _timer.Interval = 30 * 1000;
            _timer.Elapsed += BLEPairingTimeElapsed;

            _scan_timer = new System.Timers.Timer();
            // System.Timers.Timer raises Elapsed on a thread-pool thread here, because no
            // SynchronizingObject is set, so StartScan runs off the UI thread.
            _scan_timer.Interval = 8 * 1000;
            _scan_timer.Elapsed += StartScan;

            _view_base = baseView;
        }

        void StartScan(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping the timer first makes it behave as a one-shot delay.
            _scan_timer.Stop();

            _pairing = true;
        }

        /// <summary>
        /// Clearing _pairing before raising the event means only the first result is reported. The
        /// event is also suppressed while this step is not Visible, but the flag is still cleared.
        /// </summary>
        void PortalPairedEventHandler(bool status)
        {
            if (!_pairing)
                return;

            _pairing = false;

            if (PortalPaired != null && Visible)
                PortalPaired(status);
        }

        public override string Header { get { return NevoResourceManager.GetString("UpdatePortalSoftware_PairingTitle"); } }

        public void StartPairing()
        {
            NevoSmart.Instance.ActiveView.ScanPortalIRBridges();
            _scan_timer.Start();
            
            // The busy animation is started here, while the constructor leaves it hidden.
            _busy.Start(5, 20 * 1000);
        }

        private void BLEPairingTimeElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
        }

        void PeripheralDiscovered(BLEPeripheral peripheral)
        {
            if (!_pairing)
                return;
        }

        /// <summary>
        /// Stops the animation and the 30-second timer, saves the configuration in the background,
        /// then reports success.
        /// </summary>
        public void PortalReady(BLEPeripheral peripheral)
        {
            if (!_pairing)
                return;

            _busy.Stop();
            _timer.Stop();

            NevoSmart.Instance.SaveConfigurationInBackground();

            PortalPairedEventHandler(true);
        }

        /// <summary>
        /// Reports failure through the same one-shot path as PortalReady, without stopping the busy
        /// animation.
        /// </summary>
        public void PeripheralFailedToConnect(BLEPeripheral peripheral, Error error)
        {
            if (!_pairing)
                return;

            PortalPairedEventHandler(false);
        }
    }
}
