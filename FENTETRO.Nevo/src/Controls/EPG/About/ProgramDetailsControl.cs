/*
 * Forms the middle column of the program info popup: a column shadow, the program image, a
 * category line and a scrollable description. The constructor fills these from a TvProgram that
 * may be null. SetProgramDetails later replaces the description with CopyText. When the first
 * image URL is non-empty, it also points the existing texture at that URL and stores the URL on
 * the TvProgram. Dispose frees the texture.
 */
using System;
using System.Text;
using com.fentetro.nevo.render;
using FENTETRO.Nevo;
using FENTETRO.Nevo.Actions;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.ActionList;
using FENTETRO.Nevo.EPG;
using FENTETRO.Nevo.Helpers;
using FENTETRO.NevoCommon.Actions;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services;
using FENTETRO.Services.EPG.Model;
using Debug = System.Diagnostics.Debug;

namespace FENTETRO.Nevo.Controls.EPG.About
{
	internal class ProgramDetailsControl : Panel, IDisposable
	{

		#region Fields

		private TvProgram _program;
		private TvProgramDetails _programDetails;
		private LoadableTexture _programTexture;
		private ScrollableTextPanel descPanel;

		#endregion

		#region Constructors and Destructors

		public ProgramDetailsControl(Room current, TvProgram program, NevoTheme theme, int width, int height)
			: base(width, height)
		{
			_program = program;
			Image imgShadow = new Image(theme[NevoTheme.Setup.columnshadow]);
			imgShadow.Height = height;
			Add(0, 0, imgShadow);
			// Resolves guide resources from the room's channel guide service and passes program
			// even when it is null.
			_programTexture = ProgramUIHelper.GetProgramImage(GuideResourceManager.Instance.GetGuideResources(current.ChannelGuideSettings.ServiceId), theme, program);
			Image programImage = new Image(_programTexture);
			AddControl(programImage, Alignment.Near, Alignment.Near, 0, 0, 0);
			// For an HD "Movie" rated "PG" this builds "HD | Movie | PG"; without HD it is "Movie
			// | PG". A null program leaves the line empty.
			StringBuilder categories = new StringBuilder();
			if (_program != null)
			{
				if (_program.HD)
				{
					categories.Append(NevoStringManager.GetResourceString("HD"));
					categories.Append(" | ");
				}
				categories.Append(_program.Category);
				categories.Append(" | ");
				categories.Append(_program.TVRating);
			}
			Text categoryText = new Text(theme.GetFont(12), categories.ToString());
			Add(0, programImage.Height + 10, categoryText);
			// The description fills the rest of the column; with height 355 and a category line
			// ending at 200, it is 355 - 200 - 10 = 145 tall.
			descPanel = new ScrollableTextPanel(
				string.Empty,
				theme.GetFont(12),
				width - 10,
				height - categoryText.Bottom - 10);
			descPanel.Tint = theme.ProgramDescriptionColor;
			if (_program != null)
			{
				descPanel.Text = _program.Description;
			}
			Add(5, categoryText.Bottom + 10, descPanel);
		}

		#endregion

		#region Public methods

		public void SetProgramDetails(TvProgramDetails programDetails)
		{
			_programDetails = programDetails;
			if (_programDetails != null)
			{
				// Once details arrive, CopyText replaces the program's own description
				// unconditionally, even if CopyText is empty.
				descPanel.Text = programDetails.CopyText;
				if (_programDetails.ImageUrls != null
					&& _programDetails.ImageUrls.Length > 0
					&& string.IsNullOrEmpty(_programDetails.ImageUrls[0]) == false)
				{
					// Retargets the texture already shown instead of creating a new Image, so the
					// displayed picture changes in place.
					_programTexture.SetResourceUrl(_programDetails.ImageUrls[0]);
					if (_program != null)
					{
						// Writes to the TvProgram instance passed in, so any other holder of that
						// object sees the new URL.
						_program.ImageURL = _programDetails.ImageUrls[0];
					}
				}
			}
		}

		#endregion

		#region IDisposable

		public override void Dispose()
		{
			base.Dispose();
			if (_programTexture != null)
			{
				_programTexture.FreeResource();
				_programTexture = null;
			}
		}

		#endregion
	}
}
