/*
 * Builds a side panel with one celebrity's details. From top to bottom it shows a column shadow, a
 * back button, then the credit name, real name, birthday and birthplace lines, a horizontal strip
 * of downloaded pictures, and a scrollable description that fills the remaining height. All layout
 * happens once in the constructor, so the control reflects only the CelebrityInfo it was built
 * with. The back button only raises BackButtonClicked, and the owner decides what to show next;
 * Dispose frees each picture in the strip and then empties it.
 */
using System;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.EPG;
using FENTETRO.Nevo.Helpers;
using FENTETRO.Nevo.Views.Buttons;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services;
using FENTETRO.Services.EPG;
using FENTETRO.Services.EPG.Model;
using Debug = System.Diagnostics.Debug;

namespace FENTETRO.Nevo.Controls.EPG.About
{
	public class CelebrityInfoControl : Panel, IDisposable
	{

		#region Constants

		public const int Margin = 5;

		#endregion

		#region Fields

		/// <summary>
		/// Assigned once in the constructor and read only there, so replacing it later does not
		/// change what is displayed.
		/// </summary>
		public CelebrityInfo CelebrityInfo;
		private WizardBackButtonView _btnBack;
		private ListPanel _list;
		private NevoTheme _theme;

		#endregion

		#region Events

		public event EmptyDelegate BackButtonClicked;

		#endregion

		#region Constructors and Destructors

		public CelebrityInfoControl(NevoTheme theme, CelebrityInfo celebrity, int width, int height)
			: base(width, height)
		{
			_theme = theme;
			CelebrityInfo = celebrity;
			Image imgShadow = new Image(theme[NevoTheme.Setup.columnshadow]);
			imgShadow.Height = height;
			Add(Margin, 0, imgShadow);

			_btnBack = new WizardBackButtonView(_theme, NevoResourceManager.GetString("Bt_Back"));
			_btnBack.Clicked += delegate (Button sender)
			{
				// The null check makes a click with no subscribers do nothing.
				if (BackButtonClicked != null) BackButtonClicked();
			};
			Add(Margin, Margin, _btnBack);

			// Leaves Margin on both sides; a 300-wide control gives 290-wide text and strip.
			int w = Width - 10;
			Text text = new Text(_theme.GetFont(14), CelebrityInfo.CreditName, w);
			// Each line is placed at the previous line's Bottom with no gap, so a name that wraps
			// pushes every later line down.
			Add(Margin, _btnBack.Bottom + 10, text);

			string s = string.Format(NevoResourceManager.GetString("Celebrity_RealName"), CelebrityInfo.BirthName);
			Text txtFullName = new Text(_theme.GetFont(12), s, w);
			Add(Margin, text.Bottom, txtFullName);

			s = string.Format(NevoResourceManager.GetString("Celebrity_Birthday"), CelebrityInfo.DateOfBirth);
			Text txtBirthday = new Text(_theme.GetFont(12), s, w);
			Add(Margin, txtFullName.Bottom, txtBirthday);

			s = string.Format(NevoResourceManager.GetString("Celebrity_Birthplace"), CelebrityInfo.BirthPlace);
			Text txtBirthplace = new Text(_theme.GetFont(12), s, w);
			Add(Margin, txtBirthday.Bottom, txtBirthplace);

			_list = new ListPanel(w, 110, Orientation.Horizontal);
			_list.ItemSize = new System.Drawing.Size(75, 110);
			_list.Padding = 5;
			Add(Margin, txtBirthplace.Bottom, _list);
			// The strip stays hidden when ImageUrls is null; when it is non-null the strip is
			// shown even if no download produced an image.
			_list.Visible = false;
			if (CelebrityInfo.ImageUrls != null)
			{
				foreach (string url in CelebrityInfo.ImageUrls)
				{
					Image img = ProgramUIHelper.DownloadImage(url, _theme[NevoTheme.Setup.defaultcast]);
					if (img != null)
					{
						PictureItem item = new PictureItem(img);
						_list.Add(item);
					}
				}
				_list.Visible = true;
			}
			// The description takes whatever height is left below the strip. The strip keeps its
			// 110 pixels in the layout even while hidden, because its Bottom is used either way.
			ScrollableTextPanel descPanel = new ScrollableTextPanel(string.Empty, theme.GetFont(12), w, Height - _list.Bottom - Margin);
			descPanel.Tint = theme.ProgramDescriptionColor;
			descPanel.Text = CelebrityInfo.Description;
			Add(Margin, _list.Bottom + 2, descPanel);
		}

		public override void Dispose()
		{
			base.Dispose();
			// Only PictureItem instances are ever added to the strip, so the cast in the loop
			// holds.
			foreach (PictureItem item in _list)
			{
				item.Dispose();
			}
			_list.Clear();
		}

		#endregion
	}
}
