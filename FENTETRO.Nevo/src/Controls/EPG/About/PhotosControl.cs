/*
 * Shows a vertical grid of program photos beside a column shadow. The grid is created empty and
 * hidden. SetProgramDetails fills it with one PictureItem per usable URL in
 * TvProgramDetails.ImageUrls and then shows it. Dispose frees each item and clears the grid, and
 * it logs any exception instead of letting it escape.
 */
using System;
using System.Diagnostics;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Helpers;
using FENTETRO.Services.EPG.Model;
using FENTETRO.NevoCommon.Diagnostic;
using Debug = FENTETRO.NevoCommon.Diagnostic.Debug;

namespace FENTETRO.Nevo.Controls.EPG.About
{
	public class PhotosControl : Panel, IDisposable
	{
		#region Constants

		public const int Margin = 5;

		#endregion

		#region Fields

		private GridListPanel _listPanel;
		private NevoTheme _theme;

		#endregion

		#region Constructors and Destructors

		public PhotosControl(NevoTheme theme, int width, int height)
			: base(width, height)
		{
			_theme = theme;
			Image imgShadow = new Image(theme[NevoTheme.Setup.columnshadow]);
			imgShadow.Height = height;
			Add(Margin, 0, imgShadow);

			// Insets the grid by Margin on every side, so a 300x355 control gets a 290x345 grid.
			_listPanel = new GridListPanel(width - Margin * 2, height - Margin * 2, Orientation.Vertical, 2);
			_listPanel.ItemSize = new System.Drawing.Size(75, 110);
			Add(Margin, Margin, _listPanel);
			_listPanel.Visible = false;
		}

		public override void Dispose()
		{
			base.Dispose();
			try
			{
				foreach (PictureItem item in _listPanel)
				{
					item.Dispose();
				}
				_listPanel.Clear();
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Each call appends to the items already in the grid, so calling it twice lists the photos
		/// twice; a null argument changes nothing.
		/// </summary>
		public void SetProgramDetails(TvProgramDetails programDetails)
		{
			if (programDetails != null)
			{
				// Photos are listed whenever ImageUrls is present, which is the list the loop
				// walks.
				if (programDetails.ImageUrls != null)
				{
					foreach (string url in programDetails.ImageUrls)
					{
						Debug.DebugWriteLine("----------- Photos : " + url);
						// Null, empty and non-"http" entries are skipped without any message
						// beyond the debug line above.
						if (string.IsNullOrEmpty(url) == false && url.StartsWith("http"))
						{
							// The texture may still be loading at this point; PictureItem refits
							// the image in its first Draw after the texture reports Loaded.
							LoadableTexture t = ProgramUIHelper.GetProgramImage(_theme, url, false);
							_listPanel.Add(new PictureItem(new Image(t)));
						}
					}
					_listPanel.Visible = true;
				}
			}
		}

		#endregion
	}
}
