/*
 * A wizard step for the portal software update. It shows a centred message and a busy animation
 * that starts hidden, and exposes a FirmwareUpdateCompleted event.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config.HomeControl;
using FENTETRO.Nevo.Abstract.View;

namespace FENTETRO.Nevo.Controls
{
    public class UpdatePortalFirmware : ShortcutStepViewBase
    {
        public event BoolDelegate FirmwareUpdateCompleted;
        private BusyAnimation _busy;

        public UpdatePortalFirmware(NevoTheme theme,  int width = 650, int height = 650)
            : base(width, height)
        {
            // The header text comes from the "PortalWizard_PlacePortal" resource string, in a
            // 600x80 box with Truncate off.
            Label header = new Label(new Text(theme.GetFont(14),
                                                       NevoResourceManager.GetString("PortalWizard_PlacePortal")), 600, 80);
            header.LabelAlignnment = Alignment.Center;
            header.Truncate = false;
            this.Add(this.CenterX - header.CenterX, 0, header);

            _busy = theme.CreateBusyAnimation();
            Add(this.CenterX - _busy.CenterX, header.Bottom + 20, _busy);
            _busy.Visible = false;
        }

        /// <summary>
        /// Raises FirmwareUpdateCompleted with true when it has subscribers. Nothing in this class
        /// calls this method.
        /// </summary>
        void FirmwareUpdateCompletedEventHandler()
        {
            if (FirmwareUpdateCompleted != null)
                 FirmwareUpdateCompleted(true);
        }

        public override string Header { get { return NevoResourceManager.GetString("UpdatePortalSoftware_Title"); } }
    }
}
