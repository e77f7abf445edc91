/*
 * Shows a title label above a ButtonList of rows, with a 40 px gap. Unlike the brand list it does
 * not hook the list's selection event and leaves the row event-handling flag at its default true,
 * so rows take their own input.
 */
using System.Collections.Generic;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.SetupWizard
{
	public class TopTypeList : Panel
	{
		private ButtonList _deviceTypePanel = null;
		private Label _label = null;
		private ThemeManager _themes;

		public TopTypeList(int width, int height, ThemeManager themes)
			: base(width, height)
		{
			_themes = themes;

			_label = new Label(new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.Hint), string.Empty), Width, 40);
			Add<Label>(CenterX - _label.CenterX, 40, _label);

			// The label ends at y = 80, so the list is its height minus 120 tall and starts 40 px
			// below it.
			_deviceTypePanel = new ButtonList(width - 8, height - _label.Y - _label.Height - 40, themes);
			Add<ButtonList>(CenterX - _deviceTypePanel.CenterX - 8, _label.Y + _label.Height + 40, _deviceTypePanel);
		}

		public System.Drawing.Size ItemSize
		{
			get
			{
				return _deviceTypePanel.ButtonListPanel.ItemSize;
			}
		}

		public string LabelHint
		{
			get
			{
				return _label.Value;
			}
			set
			{
				// Replaces the label with a SetupTitle-font one in the same place; the
				// constructor's label uses the Hint font.
				Remove(_label);
				_label = new Label(new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.SetupTitle), value), Width, 40);
				Add<Label>(CenterX - _label.CenterX, 40, _label);
			}
		}

		public void UpdateList(List<ListButtonItem> buttons)
		{
			_deviceTypePanel.UpdateList(buttons);
		}
	}
}
