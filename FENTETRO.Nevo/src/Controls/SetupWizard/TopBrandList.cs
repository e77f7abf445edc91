/*
 * Shows a title label above a ButtonList of rows. Rows are added with event handling off, and a
 * list selection calls Click on the row if it is active.
 */
using System.Collections.Generic;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.SetupWizard
{
	public class TopBrandList : Panel
	{
		private ButtonList _deviceBrandPanel = null;
		private Label _label = null;
		private ThemeManager _themes;

		public TopBrandList(int width, int height, ThemeManager themes)
			: base(width, height)
		{
			_themes = themes;

			_label = new Label(new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.Hint), string.Empty), Width, 40);
			Add<Label>(CenterX - _label.CenterX, 40, _label);

			// The label ends at y = 80, so the list is its height minus 100 tall, starts 20 px
			// below the label and sits 8 px left of centre.
			_deviceBrandPanel = new ButtonList(width - 8, height - _label.Y - _label.Height - 20, themes);
			_deviceBrandPanel.IsButtonHandleEvents = false;
			_deviceBrandPanel.ButtonListPanel.IndexSelected += ButtonListPanel_IndexSelected;
			Add<ButtonList>(CenterX - _deviceBrandPanel.CenterX - 8, _label.Y + _label.Height + 20, _deviceBrandPanel);
		}

		public System.Drawing.Size ItemSize
		{
			get
			{
				return _deviceBrandPanel.ButtonListPanel.ItemSize;
			}
		}

		public string LabelHint
		{
			get
			{
				return _label.Value;
			}
			// Replaces the label rather than changing its text, switching it from the Hint font
			// used at construction to the SetupTitle font; the new label keeps the same 40 px
			// height and position.
			set
			{
				Remove(_label);
				_label = new Label(new Text(_themes.AppTheme.GetFontFor(NevoTheme.Elements.SetupTitle), value), Width, 40);
				Add<Label>(CenterX - _label.CenterX, 40, _label);
			}
		}

		public void UpdateList(List<ListButtonItem> buttons)
		{
			_deviceBrandPanel.UpdateList(buttons);
		}

		protected void ButtonListPanel_IndexSelected(int i)
		{
			ListButtonItem buttonItem = _deviceBrandPanel.ButtonListPanel[i] as ListButtonItem;
			if (buttonItem != null && buttonItem.IsActiveButton)
			{
				// Inactive rows are skipped, so selecting them does nothing.
				buttonItem.Click();
			}
		}
	}
}
