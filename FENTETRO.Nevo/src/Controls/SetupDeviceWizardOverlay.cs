/*
 * Overlay panel with Add and Remove buttons and a hint label for initial device setup. The
 * constructor stores the theme manager and orientation before AddInitSetupButtons, which reads
 * both to build, align and place the controls. Callers reach the buttons through BtAdd and
 * BtRemove, and UpdateHint replaces the hint text.
 */
#region Using Directives

using System.Xml.Linq;
using com.fentetro.nevo.render;
using FENTETRO.Nevo;
using FENTETRO.Nevo.Interfaces;
using FENTETRO.Nevo.Config;

#endregion


namespace FENTETRO.Nevo.Controls
{
	public class SetupDeviceWizardOverlay : Panel
	{
		protected Button _btAdd;
		protected Button _btRemove;
		private Label _labelHint;
		private Orientation _orientation;
	    private ThemeManager _themes;

	    public SetupDeviceWizardOverlay(ThemeManager themes, int width, int height, Orientation orientation)
			:base(width,height)
	    {
	        _themes = themes;
			_orientation = orientation;
			AddInitSetupButtons();
	    }

		public Button BtAdd
		{
			get
			{
				return _btAdd;
			}
		}
	
		public Button BtRemove
		{
			get
			{
				return _btRemove;
			}
		}

		/// <summary>
		/// Acts only when the button has both icon and text: the button fills horizontally, the
		/// icon sits at the left margin and the text is centred over the button.
		/// </summary>
		private void SetCustomAlignmentForButton(Button button)
		{
			if (button.Icon != null&& button.TextControl!=null)
			{
				button.HorizontalAlignment = Alignment.Fill;
				button.Icon.X = button.Margin;
				button.TextControl.Justification = Alignment.Center;
                button.TextControl.X= button.CenterX - button.TextControl.CenterX;
			}
		}
		protected void AddInitSetupButtons()
		{
		    _labelHint = new Label(new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.Hint),
		        NevoResourceManager.GetString("InitSetupHintText")), 600, 40);
            _btAdd = _themes.AppTheme.CreateWizardGreenButton(NevoResourceManager.GetString("Bt_Add"), new Image(_themes.AppTheme[NevoTheme.ImageResource.add]),null,null);
			SetCustomAlignmentForButton(_btAdd);

			_btRemove = _themes.AppTheme.CreateWizardButton(NevoResourceManager.GetString("Bt_Remove"),
				new Image(_themes.AppTheme[NevoTheme.Icons.editicondelete]), null, null);
			SetCustomAlignmentForButton(_btRemove);
			AddSetupButtons(_orientation);
            this.Add(CenterX - _labelHint.CenterX, 70, _labelHint);
		}
		protected void AddSetupButtons(Orientation orientation)
		{
			// y centres the Add button vertically. Landscape puts Remove left and Add right of
			// centre with a 160 gap; portrait stacks Add 40 above y and Remove 20 below Add.
			int y = (Height - _btAdd.Height) /2;
			if (orientation == Orientation.Landscape)
			{
				this.Add(CenterX - 80 - _btRemove.Width, y, _btRemove);
				this.Add(CenterX + 80, y, _btAdd);
			}
			else
			{
				this.Add(CenterX - _btAdd.CenterX, y - 40, _btAdd);
				this.Add(CenterX - _btRemove.CenterX,  _btAdd.Bottom + 20, _btRemove);
			}
		}
		public void UpdateHint(string label)
		{
			_labelHint.Value = label;
		}
	}
}
