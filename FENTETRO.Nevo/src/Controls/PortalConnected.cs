/*
 * A wizard step confirming that the portal is connected. It shows a centred message, a graphic and
 * a Next button that raises NextClicked when anything is subscribed.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config.HomeControl;
using FENTETRO.Nevo.Abstract.View;

namespace FENTETRO.Nevo.Controls
{
    public class PortalConnected : ShortcutStepViewBase
    {
        public event EmptyDelegate NextClicked;
        public PortalConnected(NevoTheme theme, int width = 650, int height = 650)
            : base(width, height)
        {
			// The message box is 600x80 with Truncate off. The graphic below is positioned from
			// this box's Bottom, not from the text's height.
			Label explenation = new Label (new Text (theme.GetFont (14), NevoResourceManager.GetString ("PortalWizard_Connected")), 600, 80);
			explenation.LabelAlignnment = Alignment.Center;
			explenation.Truncate = false;
			this.Add (CenterX - explenation.CenterX, 0, explenation);


			Panel graphicContainer = theme.CreatePortalGraphicBox(600, 400);
			Image  graphicContent = new Image(theme[NevoTheme.ImagePortal.connected]);
			graphicContainer.Add(graphicContainer.CenterX - graphicContent.CenterX, graphicContainer.CenterY - graphicContent.CenterY, graphicContent);
			this.Add(CenterX - graphicContainer.CenterX, explenation.Bottom +20, graphicContainer);


            Button nextBtn = theme.CreateWizardGreenButton(NevoResourceManager.GetString("Btn_Next"), null, null, null);
            nextBtn.Clicked += btnNext_Clicked;
            // The Next button sits 40 below the graphic box.
            this.Add(this.CenterX - nextBtn.CenterX, graphicContainer.Bottom + 40, nextBtn);
        }

        void btnNext_Clicked(Button sender)
        {
            if (NextClicked != null)
                NextClicked();
        }

        public override string Header
        {
            get { return NevoResourceManager.GetString("PortalWizard_ConnectedTitle"); }
        }

    }
}
