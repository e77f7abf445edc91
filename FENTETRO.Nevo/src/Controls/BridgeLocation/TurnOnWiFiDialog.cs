/*
 * A warning popup that asks the user to turn on Wi-Fi and offers a single settings button. The
 * constructor centres the title and message horizontally, puts the message a fixed distance below
 * the top, and sets the button a fixed distance above the bottom. Clicking the button first closes
 * the popup with the default result and then opens the Android Wi-Fi settings screen. If launching
 * the screen fails, the exception is only written to the debug log, so the user sees nothing more.
 */
using com.fentetro.nevo.render;
using System;
using System.Drawing;
using FENTETRO.NevoCommon;
using Diagnostic = FENTETRO.NevoCommon.Diagnostic;
using Android.Content;

namespace FENTETRO.Nevo.Controls.BridgeLocation
{
    public class TurnOnWiFiDialog : DialogBox
    {
        /// <summary>
        /// The button's top edge sits this many pixels above the dialog's bottom edge. It is
        /// measured from the bottom, so the button stays anchored if the height changes.
        /// </summary>
        private const int BottomToButtonsMargin = 150;

        private const int TextToHyperlinkTopMargin = 10;

        private const int TextTopMargin = 100;

        public TurnOnWiFiDialog(NevoTheme theme)
            : base(theme, NevoResourceManager.GetString("TurnOnWifi"), null, theme.CreateIrBridgesPopupButton(NevoResourceManager.GetString("MenuSettings"), true), null, 700, 350)
        {
            // Centres the title by subtracting its half-width from half the dialog width.
            this._title.X = this.ActualWidth / 2 - this._title.CenterX;

            Text CurrentlyUsing = new Text(theme.GetFontFor(NevoTheme.Elements.IrBridgesPopupText), NevoResourceManager.GetString("TurnOnWifi_Message"));
            this.Add(CenterX - CurrentlyUsing.CenterX, TextTopMargin, CurrentlyUsing);

            this._ok.Y = Height - BottomToButtonsMargin;
            this._ok.X = CenterX - this._ok.CenterX;
            
            DialogIcon = new Image(theme[NevoTheme.ImageResource.warning_icon]);
        }

        /// <summary>
        /// The popup closes before the settings activity is launched, so it is already dismissed
        /// whether or not the launch succeeds.
        /// </summary>
        protected override void _ok_Clicked(Button sender)
        {
            Close(PopupResult.Default);

            try
            {
                var intent = new Intent(Android.Provider.Settings.ActionWifiSettings);
                // NewTask lets the activity be started from the application object rather than
                // from an Activity context.
                intent.AddFlags(ActivityFlags.NewTask);
                NevoSmartApplication.Singleton.StartActivity(intent);
            }
            catch (Exception ex)
            {
                Diagnostic.Debug.WriteLine(ex.ToString());
            }
        }
    }
}
