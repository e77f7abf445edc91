/*
 * A wizard step showing placement instructions, a placement graphic and a Next button. Pressing
 * Next raises NextClicked and then starts a portal update check on a new thread.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config.HomeControl;
using FENTETRO.Nevo.Abstract.View;

namespace FENTETRO.Nevo.Controls
{
    public class PlacePortal : ShortcutStepViewBase
    {
        public event EmptyDelegate NextClicked;
        public PlacePortal(NevoTheme theme, int width = 650, int height = 650)
            : base(width, height)
        {
			// The label is fixed at 400x125, with Truncate off and centre alignment, so the
			// instruction wraps inside that box instead of being cut short.
			Label explenation = new Label (new Text (theme.GetFont (14), NevoResourceManager.GetString ("PortalWizard_PlacePortal")), 400, 125);
			explenation.LabelAlignnment = Alignment.Center;
			explenation.Truncate = false;
			this.Add (CenterX - explenation.CenterX, 0, explenation);


			Panel graphicContainer = theme.CreatePortalGraphicBox(600, 400);
			Image  graphicContent = new Image(theme[NevoTheme.ImagePortal.portal_placement]);
			graphicContainer.Add(graphicContainer.CenterX - graphicContent.CenterX, graphicContainer.CenterY - graphicContent.CenterY, graphicContent);
			// Placed 20 below the label box's Bottom, so the position depends on the fixed 125
			// height rather than on the text itself.
			this.Add(CenterX - graphicContainer.CenterX, explenation.Bottom +20, graphicContainer);

            Button nextBtn = theme.CreateWizardGreenButton(NevoResourceManager.GetString("Btn_Next"), null, null, null);
            nextBtn.Clicked += btnNext_Clicked;
            this.Add(this.CenterX - nextBtn.CenterX, graphicContainer.Bottom + 20, nextBtn);
        }

        void btnNext_Clicked(Button sender)
        {
            // Subscribers run first, on the click's thread, before the update check is started.
            if (NextClicked != null)
                NextClicked();

            // CheckForPortalUpdate(false) runs on a separate thread, so the click handler returns
            // without waiting for it.
            System.Threading.Thread th = new System.Threading.Thread(delegate() {
                NevoSmart.Instance.ActiveView.CheckForPortalUpdate(false);
            });

            th.Start();
        }

        public override string Header
        {
            get { return NevoResourceManager.GetString("PortalWizard_PlacePortalTitle"); }
        }

    }
}
