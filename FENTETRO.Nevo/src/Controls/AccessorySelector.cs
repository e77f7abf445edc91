/*
 * Builds the accessory-choice step of the setup wizard and reports the user's pick through
 * IRAccessoryTypeSelected. The step shows two hint lines and a link button, then two 300-wide
 * tiles side by side (IR bridge on the left, portal on the right), then a full-width demo-mode
 * bar. Each row is placed relative to the Bottom of the row above, so changing one element's
 * height moves everything below it. Each of the three buttons has its own click handler, which
 * raises the event with the matching IRAccessoryType value.
 */
using System;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config.HomeControl;
using FENTETRO.Nevo.Abstract.View;
using System.Drawing;

namespace FENTETRO.Nevo.Controls
{
    public class AccessorySelector : ShortcutStepViewBase
    {
        /// <summary>
        /// Raised with the chosen accessory type. Nothing is raised when there are no subscribers,
        /// because each handler checks for null first.
        /// </summary>
        public event EventHandler<IRAccessoryType> IRAccessoryTypeSelected;
        public AccessorySelector(NevoTheme theme, int width = 650, int height = 650)
            : base(width, height)
        {
			Text txthint1 = new Text(theme.GetFont(14), NevoResourceManager.GetString("PortalWizard_ConnectingHint1"));
			Text txthint2 = new Text(theme.GetFont(14), NevoResourceManager.GetString("PortalWizard_ConnectingHint2"));

			// Subtracting the child's CenterX from this panel's CenterX centres it horizontally.
			// For example, with the default width of 650 and a 200-wide text, X = 325 - 100 = 225.
			Add (this.CenterX - txthint1.CenterX, 0, txthint1);
			Add (this.CenterX - txthint2.CenterX, txthint1.Bottom + 5, txthint2);

			// Clicks on this link reach btnMoreInfo_Clicked, which has an empty body, so no event
			// is raised for it.
			Button txtMoreInfo = theme.CreateLinkButton(NevoResourceManager.GetString("AccessoryWizard_SelectAccessory_MoreInfo"), theme.GetFont(14));
			txtMoreInfo.Clicked += btnMoreInfo_Clicked;
			this.Add(this.CenterX - txtMoreInfo.CenterX, txthint2.Bottom + 5, txtMoreInfo);

			// IR Bridge Button
			#region IrBridge
			Panel unPressedIrBridgeBtnPanel = new Panel(300, 320);
			// Each tile is a 300x320 panel. The border is created at full size and placed at 0,0,
			// a 280x300 background is inset 10 from the left and 20 from the top, and the image
			// sits at 65,40.
			Drawable unPressedIrBridgeBtnBorder = theme.CreatePortalItemBoxBorder (300, 320, false);
			Shape irbridgeUnpressedIrBridgeBtnBackground = new Shape (280, 300, ShapeType.Rectangle, NevoTheme.PortalItemBoxBackgroundColor);
			Image unpressedIrBridgeBtnImage = new Image (theme [NevoTheme.ImagePortal.bv_brige]);
			unPressedIrBridgeBtnPanel.Add (10, 20, irbridgeUnpressedIrBridgeBtnBackground);
			unPressedIrBridgeBtnPanel.Add (0, 0, unPressedIrBridgeBtnBorder);
			unPressedIrBridgeBtnPanel.Add (65, 40, unpressedIrBridgeBtnImage);

			Panel pressedIrBridgeBtnPanel = new Panel(300, 300);
			// The pressed variant differs from the unpressed one only in the true flag passed when
			// the border is created.
			Drawable pressedIrBridgeBtnBorder = theme.CreatePortalItemBoxBorder (300, 320, true);
			Shape pressedIrBridgeBtnBackground = new Shape (280, 300, ShapeType.Rectangle, NevoTheme.PortalItemBoxBackgroundColor);
			Image pressedIrBridgeBtnImage = new Image (theme [NevoTheme.ImagePortal.bv_brige]);
			pressedIrBridgeBtnPanel.Add (10, 20, pressedIrBridgeBtnBackground);
			pressedIrBridgeBtnPanel.Add (0, 0, pressedIrBridgeBtnBorder);
			pressedIrBridgeBtnPanel.Add (65, 40, pressedIrBridgeBtnImage);

			// The first panel is the normal look and the second is the pressed look. No other
			// visuals are supplied.
			Button irBridgeBtn = new Button (unPressedIrBridgeBtnPanel, pressedIrBridgeBtnPanel, null, null);
			// The IR bridge tile sits on the left edge, 40 below the link, on the same Y as the
			// portal tile.
			Add (0, txtMoreInfo.Bottom + 40, irBridgeBtn);
			irBridgeBtn.Clicked += btnIRBridge_Clicked;
			#endregion
			#region Portal
			//////////////////portal 
			Panel unPressedPortalBtnPanel = new Panel(300, 320);
			// New border and background objects are assigned to the IR bridge locals. The IR
			// bridge panels therefore keep the objects they were given earlier, and the portal
			// tile gets its own.
			unPressedIrBridgeBtnBorder = theme.CreatePortalItemBoxBorder(300, 320, false);
			irbridgeUnpressedIrBridgeBtnBackground = new Shape(280, 300, ShapeType.Rectangle, NevoTheme.PortalItemBoxBackgroundColor);
			Image unpressedPortalBtnImage = new Image(theme[NevoTheme.ImagePortal.portal]);
			unPressedPortalBtnPanel.Add(10, 20, irbridgeUnpressedIrBridgeBtnBackground);
			unPressedPortalBtnPanel.Add(0, 0, unPressedIrBridgeBtnBorder);
			// The portal image is placed lower (y 80) than the IR bridge image (y 40).
			unPressedPortalBtnPanel.Add(65, 80, unpressedPortalBtnImage);

			Panel pressedPortalBtnPanel = new Panel(300, 320);
			pressedIrBridgeBtnBorder = theme.CreatePortalItemBoxBorder(300, 320, true);
			pressedIrBridgeBtnBackground = new Shape(280, 300, ShapeType.Rectangle, NevoTheme.PortalItemBoxBackgroundColor);
			Image pressedPortalBtnImage = new Image(theme[NevoTheme.ImagePortal.portal]);
			pressedPortalBtnPanel.Add(10, 20, pressedIrBridgeBtnBackground);
			pressedPortalBtnPanel.Add(0, 0, pressedIrBridgeBtnBorder);
			pressedPortalBtnPanel.Add(65, 80, pressedPortalBtnImage);

			Button portalBtn = new Button(unPressedPortalBtnPanel, pressedPortalBtnPanel, null, null);
			// Aligning the tile to the right edge gives X = Width - portalBtn.Width. With width
			// 650 that is 650 - 300 = 350, leaving a 50-wide gap between the two tiles.
			Add(this.Width - portalBtn.Width, txtMoreInfo.Bottom + 40, portalBtn);
			portalBtn.Clicked += btnPortal_Clicked;
			#endregion
			// demo mode btn
			#region DemoMode
			Panel demoModePanel = new Panel(this.Width, 80);
			// The bar texture is built from top and bottom corner-and-tile images, with the three
			// middle slots left null. It is then sized to the full step width and 80 high.
			var unpressedDemoBtnTexture = new CompositeDrawable(theme[NevoTheme.ImagePortal.select_accessory_top_left],
																theme[NevoTheme.ImagePortal.select_accessory_top_tile],
																theme[NevoTheme.ImagePortal.select_accessory_top_right],
																null,
																null,
																null,
																theme[NevoTheme.ImagePortal.select_accessory_bottom_left],
																theme[NevoTheme.ImagePortal.select_accessory_bottom_tile],
																theme[NevoTheme.ImagePortal.select_accessory_bottom_right]);
			unpressedDemoBtnTexture.Width = this.Width;
			unpressedDemoBtnTexture.Height = 80;
			Text demoBtnText = new Text(theme.GetFont(14), NevoResourceManager.GetString("AccessoryWizard_SelectAccessory_Demo"));
			demoModePanel.Add(0, 0, unpressedDemoBtnTexture);
			demoModePanel.Add(demoModePanel.CenterX - demoBtnText.CenterX, demoModePanel.CenterY - demoBtnText.CenterY, demoBtnText);

			Panel pressedDemoModePanel = new Panel(this.Width, 80);
			// The pressed bar uses the same layout but with the "_overt" variants of each image.
			var pressedDemoBtnTexture = new CompositeDrawable(theme[NevoTheme.ImagePortal.select_accessory_top_left_overt],
			                                                    theme[NevoTheme.ImagePortal.select_accessory_top_tile_overt],
			                                                    theme[NevoTheme.ImagePortal.select_accessory_top_right_overt],
			                                                    null,
			                                                    null,
			                                                    null,
			                                                    theme[NevoTheme.ImagePortal.select_accessory_bottom_left_overt],
			                                                    theme[NevoTheme.ImagePortal.select_accessory_bottom_tile_overt],
			                                                    theme[NevoTheme.ImagePortal.select_accessory_bottom_right_overt]);
			pressedDemoBtnTexture.Width = this.Width;
			pressedDemoBtnTexture.Height = 80;

			// A second Text instance is created for the pressed panel, so each panel holds its own
			// label object.
			demoBtnText = new Text(theme.GetFont(14), NevoResourceManager.GetString("AccessoryWizard_SelectAccessory_Demo"));
			pressedDemoModePanel.Add(0, 0, pressedDemoBtnTexture);
			// The vertical position reads demoModePanel's CenterY. Both panels are 80 high, so the
			// label lands at the same height in either state.
			pressedDemoModePanel.Add(pressedDemoModePanel.CenterX - demoBtnText.CenterX, demoModePanel.CenterY - demoBtnText.CenterY, demoBtnText);

			Button demoModeBtn = new Button(demoModePanel, pressedDemoModePanel, null, null);
			// Placed 40 below the portal tile. Both tiles share the same Y and height, so the bar
			// sits below both of them.
			this.Add(0, portalBtn.Bottom + 40, demoModeBtn);
			demoModeBtn.Clicked += btnDemoMode_Clicked;
			#endregion
        }

        /// <summary>
        /// Each click handler raises IRAccessoryTypeSelected with its own enum value, and skips the
        /// call when nothing is subscribed.
        /// </summary>
        void btnIRBridge_Clicked(Button sender)
        {
            if (IRAccessoryTypeSelected != null)
                IRAccessoryTypeSelected(this, IRAccessoryType.IrBridge);
        }

        void btnPortal_Clicked(Button sender)
        {
                if (IRAccessoryTypeSelected != null)
                    IRAccessoryTypeSelected(this, IRAccessoryType.Portal);
        }

        void btnDemoMode_Clicked(Button sender)
        {
                    if (IRAccessoryTypeSelected != null)
                        IRAccessoryTypeSelected(this, IRAccessoryType.DemoMode);
        }

        void btnMoreInfo_Clicked(Button sender)
        {
        }

        /// <summary>
        /// Title shown for this step, read from the resource strings.
        /// </summary>
        public override  string Header { get { return NevoResourceManager.GetString("AccessoryWizard_SelectAccessory"); } }
    }


}
