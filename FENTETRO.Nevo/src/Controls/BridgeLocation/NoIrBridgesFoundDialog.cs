/*
 * Tells the user that no IR bridges were found and offers three choices: a demo button (relabeled
 * OK when a local IR blaster exists), a try-again button, and a link that opens a purchase page
 * from resources in the browser.
 */
using com.fentetro.nevo.render;
using FENTETRO.Services;

namespace FENTETRO.Nevo.Controls.BridgeLocation
{
    public class NoIrBridgesFoundDialog : DialogBox
    {
        private const int BottomToButtonsMargin = 150;

        private const int TextToHyperlinkTopMargin = 10;

        private const int TextTopMargin = 100;

        public NoIrBridgesFoundDialog(NevoTheme theme) : base(theme,
            NevoResourceManager.GetString("NoIrBridgesFoundDialogCaption"),
            null,
            theme.CreateIrBridgesPopupButton(NevoResourceManager.GetString("DemoButtonCaption"), true),
            theme.CreateIrBridgesPopupButton(NevoResourceManager.GetString("TryAgainButtonCaption"), false),
            700, 350)
        {
            _title.X = (ActualWidth/2) - _title.CenterX;
            var text = new Text(theme.GetFontFor(NevoTheme.Elements.IrBridgesPopupText),
                NevoResourceManager.GetString("NoIrBridgesFoundDialogText"));
            var button = theme.CreateLinkButton(NevoResourceManager.GetString("NoIrBridgesFoundHyperlinkText"),
                theme.GetFontFor(NevoTheme.Elements.IrBridgesPopupText));
            button.Clicked += OnHyperLinkClicked;
            if (BlasterManager.Singleton.HasLocalIRBlaster)
            {
                _ok.Label = NevoResourceManager.GetString("Bt_OK");
            }
            // OK sits 30 pixels right of center and Try Again 30 pixels left of it, both 150
            // pixels above the bottom edge.
            _ok.X = CenterX + 30;
            _ok.Y = Height - BottomToButtonsMargin;
            _cancel.Y = _ok.Y;
            _cancel.X = CenterX - _cancel.Width - 30;
            Add(CenterX - text.CenterX, TextTopMargin, text);
            // The link is centered 10 pixels below the centered text.
            Add(CenterX - button.CenterX, TextTopMargin + text.Height + 10, button);
            DialogIcon = new Image(theme[NevoTheme.ImageResource.warning_icon]);
        }

        private static void OnHyperLinkClicked(Button sender)
        {
            UrlHelper.OpenUrlInBrowser(NevoResourceManager.GetString("PurchaseIrBridgesUri"));
        }

        /// <summary>
        /// Closes with Cancel directly, without calling the base handler.
        /// </summary>
        protected override void _cancel_Clicked(Button sender)
        {
            Close(PopupResult.Cancel);
        }
    }
}
