/*
 * Edits a key's look as either an icon chosen from the button theme's symbols or a short text
 * label, with two toggles choosing which one is active. InitForEdit loads the current values and
 * mode. The toggles, the cover panels and the EditRestriction setter switch which side is enabled,
 * and OkIsEnabled gates the OK button. On an OK close, OnDialogResult sends the chosen value
 * through OnKeyChanged. Icons travel as symbol names: ToString produces them and SetImage parses
 * them back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Views.Landscape
{
	public class KeyLabelEditDialog : LabelIconEditDialog<ButtonTheme.Symbol>
	{
		/// <summary>
		/// Carries the new value (a symbol name or label text), which kind it is, and a ShowMode;
		/// OnDialogResult pairs Icon with ShowMode.LABEL and Label with ShowMode.ICON.
		/// </summary>
		public delegate void KeyEditDelegate(string value, KeyChangeSource b, ShowMode editShowMode);

		/// <summary>
		/// Must be assigned before the dialog closes with OK while a toggle is pressed, because
		/// OnDialogResult invokes it without a null check.
		/// </summary>
		public KeyLabelEditDialog.KeyEditDelegate OnKeyChanged;

		private ButtonTheme _buttonTheme;

		private string _icon;

		private Toggle _icoTgl;

		private Toggle _labelTgl;

		private string _label;

		/// <summary>
		/// Cover panels laid over the inactive control: _pnlIcon over the image combo box in label
		/// mode, _pnlLabel over the text input in icon mode, so tapping the dimmed control switches
		/// modes.
		/// </summary>
		private KeyLabelEditDialog.EmptyPanel _pnlIcon;

		private KeyLabelEditDialog.EmptyPanel _pnlLabel;

		/// <summary>
		/// Icon mode needs a selector index other than -1, and label mode needs input that passes
		/// its own validation. The null checks cover calls made before the toggles exist.
		/// </summary>
		protected bool OkIsEnabled
		{
			get
			{
				return (_icoTgl != null && _icoTgl.IsPressed && _imageSelector.SelectedIndex != -1) || (_labelTgl != null && _labelTgl.IsPressed && _input.IsValueValid);
			}
		}

		/// <summary>
		/// The flags may be combined, and a disallowed side also has its control disabled. When
		/// exactly one side is allowed, that side is forced on; if both or neither are allowed, the
		/// pressed states stay as they were.
		/// </summary>
		public EditRestriction EditRestriction
		{
			set
			{
				this._labelTgl.Enabled = ((value & EditRestriction.LabelDisabled) != EditRestriction.LabelDisabled);
				this._icoTgl.Enabled = ((value & EditRestriction.IconDisabled) != EditRestriction.IconDisabled);
				if (!this._labelTgl.Enabled)
				{
					this._input.Enabled = false;
				}
				if (!this._icoTgl.Enabled)
				{
					this._imageSelector.Enabled = false;
				}
				if (this._labelTgl.Enabled && !this._icoTgl.Enabled)
				{
					this._labelTgl.IsPressed = (this._input.Enabled = true);
					this._icoTgl.IsPressed = (this._imageComboBox.Enabled = false);
					this._pnlLabel.Visible = false;
					this._pnlIcon.Visible = true;
					return;
				}
				if (!this._labelTgl.Enabled && this._icoTgl.Enabled)
				{
					this._icoTgl.IsPressed = (this._imageComboBox.Enabled = true);
					this._labelTgl.IsPressed = (this._input.Enabled = false);
					this._pnlLabel.Visible = true;
					this._pnlIcon.Visible = false;
				}
			}
		}

		public string Icon
		{
			get
			{
				return this._icon;
			}
			set
			{
				this._icon = value;
			}
		}

		public string Label
		{
			get
			{
				return this._label;
			}
			set
			{
				this._label = value;
			}
		}

		public string SelectedImage
		{
			get
			{
				return this._imageSelector.SelectedImage.ToString();
			}
		}

		/// <summary>
		/// Label must be stored before InitDialogControls, which reads _label to fill the input and
		/// to set the label toggle's starting state.
		/// </summary>
		public KeyLabelEditDialog(ThemeManager themes, ButtonTheme buttonTheme, FENTETRO.Nevo.Config.Configuration config = null, string ico = null, string label = "") : base(themes, config)
		{
			this.Icon = ico;
			this.Label = label;
			this._buttonTheme = buttonTheme;
			this.InitDialogControls(themes);
		}

		private void CreateHeaderText()
		{
			// Removes any earlier header so repeated calls leave a single one.
			if (this._headerText != null)
			{
				base.Remove(this._headerText);
			}
			this._headerText = new Text(this._theme.GetFontFor(this), NevoResourceManager.GetString("EditKeysLabelHeader"));
			base.AddControl(this._headerText, Alignment.CENTER, Alignment.TOP, 0, 10, 0);
		}

		/// <summary>
		/// Shared handler for both toggles. The other toggle is set to the opposite of the sender's
		/// state, and the controls, cover panels and OK button then follow. Any sender other than
		/// the icon toggle is treated as the label toggle.
		/// </summary>
		private void OnCheckBoxClicked(Button btn)
		{
			if (btn as Toggle == this._icoTgl)
			{
				this._labelTgl.IsPressed = !this._icoTgl.IsPressed;
			}
			else
			{
				this._icoTgl.IsPressed = !this._labelTgl.IsPressed;
			}
			this._imageComboBox.Enabled = this._icoTgl.IsPressed;
			this._input.Enabled = this._labelTgl.IsPressed;
			this._pnlLabel.Visible = this._icoTgl.IsPressed;
			this._pnlIcon.Visible = this._labelTgl.IsPressed;
			this._ok.Enabled = this.OkIsEnabled;
		}

		/// <summary>
		/// Re-anchors the drop-down under the combo box on every opening; the combo stays drawn
		/// pressed until the selector reports that it closed.
		/// </summary>
		private void OnImageComboBox_Clicked(Button sender)
		{
			this._imageSelector.X = this._imageComboBox.X;
			this._imageSelector.Y = this._imageComboBox.Bottom;
			this._imageSelector.ShowDropDown(true);
			this._imageComboBox.IsPressed = true;
		}

		private void _imageSelector_ImageSelectorClosed()
		{
			this._imageComboBox.IsPressed = false;
		}

		/// <summary>
		/// Order matters here. The combo's offset uses the header height, and the selector and
		/// input are placed from the combo's Bottom. Each toggle is centered vertically on the
		/// control it governs, so that control must already be placed.
		/// </summary>
		protected void InitDialogControls(ThemeManager themes)
		{
			this.CreateHeaderText();
			this._imageComboBox = themes.AppTheme.CreateLargeComboboxButton(140, 12);
			this._imageComboBox.Clicked += new ButtonDelegate(this.OnImageComboBox_Clicked);
			this._imageComboBox.HorizontalAlignment = Alignment.TOP;
			this._imageComboBox.Icon = new Image(this._buttonTheme[ButtonTheme.Symbol.search]);
			this._imageSelector = new ImageSelector<ButtonTheme.Symbol>(this._buttonTheme.CommandPanelButtonIcons, ButtonTheme.Symbol.search, ButtonTheme.Symbol.search, themes, this._buttonTheme, 100, 100, 6);
			this._imageSelector.ImageSelected += new ImageSelector<ButtonTheme.Symbol>.ImageSelectedEventHandler(this.OnImageSelected);
			this._imageSelector.ImageSelectorClosed += new EmptyDelegate(this._imageSelector_ImageSelectorClosed);
			this._imageSelector.ShowProxy = false;
			this._input.Hint = NevoResourceManager.GetString("EditKeysLabelTag");
			this._input.Value = this._label;
			this._input.MinLength = 1;
			this._input.MaxLength = 30;
			base.AddControl(this._imageComboBox, Alignment.CENTER, Alignment.TOP, 0, 50 + this._headerText.Height, 0);
			base.Add<ImageSelector<ButtonTheme.Symbol>>(this._imageComboBox.X, this._imageComboBox.Bottom, this._imageSelector);
			base.AddControl(this._input, Alignment.CENTER, Alignment.TOP, 0, this._imageComboBox.Bottom + 20, 0);
			this._icoTgl = themes.AppTheme.CreateToggle(null);
			this._icoTgl.StateChanged += new ButtonDelegate(this.OnCheckBoxClicked);
			base.AddControl(this._icoTgl, Alignment.CENTER, Alignment.LEFT, 0, this._imageComboBox.Y + this._imageComboBox.CenterY - this._icoTgl.CenterY, 20);
			// Same size and position as the combo box, so it covers it completely when visible.
			this._pnlIcon = new KeyLabelEditDialog.EmptyPanel(this._imageComboBox.Width, this._imageComboBox.Height);
			base.Add<KeyLabelEditDialog.EmptyPanel>(this._imageComboBox.X, this._imageComboBox.Y, this._pnlIcon);
			this._pnlIcon.Visible = false;
			this._pnlIcon.Clicked += new EmptyDelegate(this.IconPanelClicked);
			this._labelTgl = themes.AppTheme.CreateToggle(null);
			this._labelTgl.StateChanged += new ButtonDelegate(this.OnCheckBoxClicked);
			// Label mode starts pressed only when the constructor received a non-empty label.
			this._labelTgl.IsPressed = !string.IsNullOrEmpty(this._label);
			base.AddControl(this._labelTgl, Alignment.CENTER, Alignment.LEFT, 0, this._input.Y + this._input.CenterY - this._labelTgl.CenterY, 20);
			this._imageSelector.Enabled = this._icoTgl.IsPressed;
			this._input.Enabled = this._labelTgl.IsPressed;
			this._ok.Enabled = this.OkIsEnabled;
			this._pnlLabel = new KeyLabelEditDialog.EmptyPanel(this._input.Width, this._input.Height);
			base.Add<KeyLabelEditDialog.EmptyPanel>(this._input.X, this._input.Y, this._pnlLabel);
			this._pnlLabel.Visible = false;
			this._pnlLabel.Clicked += new EmptyDelegate(this.LabelPanelClicked);
			base.Closed += new PopupDelegate(this.OnDialogResult);
		}

		protected override void OnImageSelected(ButtonTheme.Symbol selectedImage)
		{
			base.OnImageSelected(selectedImage);
			this._imageComboBox.Icon = new Image(this._buttonTheme[selectedImage]);
			this._imageSelector.ShowDropDown(false);
			this._imageComboBox.IsPressed = false;
		}

		/// <summary>
		/// Label validity gates OK, so OK is recomputed on every text change.
		/// </summary>
		protected override void OnInputNameTextChanged(string text)
		{
			this._ok.Enabled = this.OkIsEnabled;
			base.OnInputNameTextChanged(text);
		}

		/// <summary>
		/// Presses the icon toggle and raises StateChanged, so OnCheckBoxClicked releases the label
		/// toggle and swaps the enabled controls and panels.
		/// </summary>
		private void IconPanelClicked()
		{
			this._icoTgl.IsPressed = true;
			this._icoTgl.FireStateChanged();
		}

		private void LabelPanelClicked()
		{
			this._labelTgl.IsPressed = true;
			this._labelTgl.FireStateChanged();
		}

		/// <summary>
		/// An empty or null icon resets the selector and shows the search symbol; any other name
		/// goes to SetImage. EditRestriction is applied last so it can override the mode chosen
		/// here.
		/// </summary>
		public void InitForEdit(string label, string icon, EditRestriction editRestriction, ShowMode editMode)
		{
			this._icon = icon;
			if (!string.IsNullOrEmpty(this._icon))
			{
				this.SetImage(this._icon);
			}
			else
			{
				this._imageComboBox.Icon = new Image(this._buttonTheme[ButtonTheme.Symbol.search]);
				this._imageSelector.Reset();
			}
			this._label = label;
			this._input.Reset(this._label);
			// Only ShowMode.LABEL selects icon mode here; every other value selects label mode.
			if (editMode != ShowMode.ICON && editMode == ShowMode.LABEL)
			{
				this._icoTgl.IsPressed = (this._imageComboBox.Enabled = true);
				this._labelTgl.IsPressed = (this._input.Enabled = false);
				this._pnlLabel.Visible = true;
				this._pnlIcon.Visible = false;
			}
			else
			{
				this._labelTgl.IsPressed = (this._input.Enabled = true);
				this._icoTgl.IsPressed = (this._imageComboBox.Enabled = false);
				this._pnlLabel.Visible = false;
				this._pnlIcon.Visible = true;
			}
			this._ok.Enabled = this.OkIsEnabled;
			this.EditRestriction = editRestriction;
		}

		/// <summary>
		/// Runs on every close, but only an OK result reports anything, with one OnKeyChanged call
		/// for each pressed toggle.
		/// </summary>
		public void OnDialogResult(Popup dialog)
		{
			if (dialog.DialogResult == PopupResult.OK)
			{
				if (this._icoTgl.IsPressed)
				{
					this.OnKeyChanged(this._imageSelector.SelectedImage.ToString(), KeyChangeSource.Icon, ShowMode.LABEL);
				}
				if (this._labelTgl.IsPressed)
				{
					this.OnKeyChanged(this._input.Value, KeyChangeSource.Label, ShowMode.ICON);
				}
			}
		}

		/// <summary>
		/// An unknown or malformed name makes Enum.Parse throw. The exception is logged, and the
		/// combo icon and selection stay unchanged.
		/// </summary>
		public void SetImage(string imageName)
		{
			try
			{
				ButtonTheme.Symbol symbol = (ButtonTheme.Symbol)Enum.Parse(typeof(ButtonTheme.Symbol), imageName);
				this._imageComboBox.Icon = new Image(this._buttonTheme[symbol]);
				this._imageSelector.SelectedImage = symbol;
			}
			catch (Exception ex)
			{
				FENTETRO.NevoCommon.Diagnostic.Debug.WriteLine(ex.ToString());
			}
		}

		protected class EmptyPanel : Panel
		{
			public event EmptyDelegate Clicked;

			public EmptyPanel(int w, int h) : base(w, h)
			{
			}

			/// <summary>
			/// Claims every press with true, whether or not a Clicked handler is attached.
			/// </summary>
			public override bool HandleDown(int x, int y)
			{
				if (this.Clicked != null)
				{
					this.Clicked();
				}
				return true;
			}
		}
	}
}
