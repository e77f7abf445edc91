/*
 * A tappable guide strip cell that shows one airing's title and, when present, its episode title,
 * or a loading text while no airing is known. Its background is a Toggle over two three-part
 * strips tinted white or the selected colour, and two flags choose continued end textures. On
 * every Draw the cell checks whether the previous airing's Next starts within five minutes of that
 * airing's end; if so, it adopts that airing and rebuilds its labels. A cell built without an
 * airing therefore fills itself once data arrives. Touch down presses the toggle, and touch up
 * releases it and raises CellClicked only inside the cell.
 */
using System.Collections.Generic;
using System.Text;

using com.fentetro.nevo.render;

using FENTETRO.Services.EPG.Model;
using FENTETRO.Nevo.EPG;
using FENTETRO.NevoCommon.Diagnostic;
using System.Drawing;

namespace FENTETRO.Nevo.Controls.EPG
{
    public class ChanGuideCell : Panel
    {
        #region Delegates
        #endregion

        #region Fields
        /// <summary>
        /// Raised by HandleUp with this cell as the argument.
        /// </summary>
        public event GuideCellClicked CellClicked;
        /// <summary>
        /// Vertical inset in pixels, subtracted from the label area height.
        /// </summary>
        private const int Margin = 2;
        /// <summary>
        /// Left text inset in pixels, also subtracted from the label width.
        /// </summary>
        private const int MarginText = 15;

        private CompositeDrawable _background;
        private CompositeDrawable _backgroundDown;

        /// <summary>
        /// Public, and replaced from Draw when an adjacent next airing of PreviousAiring differs
        /// from it.
        /// </summary>
        public TvAiring Airing;
        /// <summary>
        /// Airing before this cell. When its Next is adjacent, that Next becomes Airing.
        /// </summary>
        public TvAiring PreviousAiring;
        private GLFont _font;

        private List<Label> _labels = new List<Label>();

        private Toggle _cell;
        #endregion

        #region Properties

        /// <summary>
        /// Maps directly to the toggle's pressed state, the same flag HandleDown and HandleUp set.
        /// </summary>
        public bool Selected
        {
            get
            {
                return _cell.IsPressed;
            }
            set
            {
                _cell.IsPressed = value;
            }
        }
        #endregion

        #region Constructors
        public ChanGuideCell(NevoTheme theme, TvAiring airing, TvAiring prevAiring, GLFont fnt, int width, int height, bool leftContinued, bool rightContinued)
            : base(width, height)
        {
            Airing = airing;
            PreviousAiring = prevAiring;
            _font = fnt;
                        
            // Each end uses its continued texture when the matching flag is true, otherwise the
            // plain end.
            Texture left = leftContinued ? theme[NevoTheme.Setup.guidestripleftcont] : theme[NevoTheme.Setup.guidestripleft];
            Texture right = rightContinued ? theme[NevoTheme.Setup.guidestriprightcont] : theme[NevoTheme.Setup.guidestripright];

            _background = new CellPanel(left, theme[NevoTheme.Setup.guidestriptile], right, width, height, Color.White);
            // Same textures tinted with the selected colour. The Toggle shows this one while
            // pressed.
            _backgroundDown = new CellPanel(left, theme[NevoTheme.Setup.guidestriptile], right, width, height, NevoTheme.ItemSelectedBackgroundColor);

            _cell = new Toggle(_background, _backgroundDown, null, null);

            Add<Toggle>(0, 0, _cell);

            // Builds the labels at once, giving the loading text when the airing is null.
            UpdateDisplay();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// True when PreviousAiring.Next starts less than 5 minutes after the previous airing ends,
        /// e.g. end 20:00 accepts up to 20:04, so a gap is not filled with a later show.
        /// </summary>
        private bool IsNextAiringAdjacent
        {
            get { return PreviousAiring != null && PreviousAiring.Next != null && PreviousAiring.Next.AiringTime < PreviousAiring.AiringEndTime.AddMinutes(5); }
        }

        /// <summary>
        /// Takes PreviousAiring.Next only when it is adjacent (IsNextAiringAdjacent).
        /// </summary>
        private void CheckData()
        {
            if (Airing == null && IsNextAiringAdjacent)
            {
                Airing = PreviousAiring.Next;
                if (Airing != null)
                {
                    UpdateDisplay();
                }
            }

        }

        /// <summary>
        /// Label area for a 200x60 cell is 185x58, and each label is 29 high.
        /// </summary>
        private void UpdateDisplay()
        {
            int width = Width - MarginText;
            int height = Height - Margin;

            if (Airing != null)
            {
                // Previous labels are hidden and forgotten, so _labels tracks only the new ones.
                foreach (Label label in _labels)
                {
                    label.Visible = false;
                }

                _labels.Clear();
                TvProgram program = ProgramManager.Instance[Airing.ProgramId];

                // A program missing from ProgramManager is only logged. The title then falls back
                // to an empty string.
                if (Airing.ProgramId == "20413723" || program == null)
                {
                    FENTETRO.NevoCommon.Diagnostic.Debug.DebugWriteLine(" ------------------------- porgrma id is not found: " + Airing.ProgramId);
                }
                string title = (program != null && !string.IsNullOrEmpty(program.Title)) ? program.Title : string.Empty;
                            
                Label titleLabel = new Label(new Text(_font, title, width) { Truncate = true, Tint = System.Drawing.Color.Black }, width, height / 2);
                titleLabel.LabelAlignnment = Alignment.Left;

                // With an episode title there are two rows: the title at the top margin, and the
                // subtitle starting one pixel above the title's bottom.
                if (program != null && !string.IsNullOrEmpty(program.EpisodeTitle))
                {
                    Label subTitleLabel = new Label(new Text(_font, program.EpisodeTitle, width) { Truncate = true, Tint = System.Drawing.Color.Black }, width, height / 2);
                    subTitleLabel.LabelAlignnment = Alignment.Left;

                    Add<Label>(MarginText, Margin, titleLabel);
                    Add<Label>(MarginText, titleLabel.Bottom - 1, subTitleLabel);

                    _labels.Add(titleLabel);
                    _labels.Add(subTitleLabel);
                }
                else
                {
                    // A lone title is placed at half its own height. A 29-high label gets y = 14,
                    // centring it in the 58-pixel area.
                    Add<Label>(MarginText, titleLabel.Height/2, titleLabel);

                    _labels.Add(titleLabel);
                }
                
            }
            else
            {
                // The loading label is as high as its text and centred as (height - label height)
                // / 2.
                Text temp = new Text(_font, NevoResourceManager.GetString("ChanGuide_Loading"), width);
                temp.Tint = System.Drawing.Color.Black;
                Label loadingLbl = new Label(temp, width, temp.Height);
                _labels.Add(loadingLbl);
		loadingLbl.LabelAlignnment = Alignment.Left;
                Add<Label>(MarginText, (height - loadingLbl.Height) / 2, loadingLbl);
            }
        }
        #endregion

        #region QRender.Panel overrides
        /// <summary>
        /// Draws first, then checks data. A null airing goes through CheckData; an existing one is
        /// swapped when PreviousAiring's adjacent Next is a different object.
        /// </summary>
        public override bool Draw(int deltaMs)
        {
            bool returnValue = base.Draw(deltaMs);

            if (Airing == null)
            {
                CheckData();
            }
            else
            {
                if (IsNextAiringAdjacent && Airing != PreviousAiring.Next)
                {
                    Airing = PreviousAiring.Next;
                    UpdateDisplay();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Always consumes the press and shows the selected background.
        /// </summary>
        public override bool HandleDown(int x, int y)
        {
            _cell.IsPressed = true;
            return true;
        }

        /// <summary>
        /// Release always un-presses. The click fires only for local coordinates inside [0, Width)
        /// x [0, Height), so x = Width does not count.
        /// </summary>
        public override bool HandleUp(int x, int y)
        {
            _cell.IsPressed = false;

            if (x >= 0 && x < Width && y >= 0 && y < Height)
            {
                if (CellClicked != null)
                {
                    CellClicked(this);
                }
            }
            return true;
        }
        #endregion

        #region Private Class CellPanel
        /// <summary>
        /// Draws a stretchable strip with one tint: left piece, tiled middle and right piece per
        /// row.
        /// </summary>
        private class CellPanel : CompositeDrawable
        {
            private Color _tint = Color.Transparent;
            public CellPanel(Texture lt, Texture mid, Texture rt, int width, int height, Color tint) : base(lt, mid, rt)
            {
                base.Scale = true;
                base.Width = width;
                base.Height = height;
                _tint = tint;
            }

            /// <summary>
            /// grid[offset], grid[offset+1] and grid[offset+2] are the left, middle and right
            /// pieces of the row. Example: Width 100, ends 10 each, middle 30. Middle tiles are
            /// drawn at x 10 and 40 at full width and at x 70 clipped to 20, and the right piece at
            /// x 90.
            /// </summary>
            protected override void DrawRow(int offset, int y)
            {
                grid[offset].Draw(0, y, grid[offset].Width, grid[offset].Height, _tint);

                for (int x = grid[offset].Width; x < (Width - grid[offset + 2].Width); x += grid[offset + 1].Width)
                {
                    if (x + grid[offset + 1].Width <= (Width - grid[offset + 2].Width))
                    {
                        grid[offset + 1].Draw(x, y, grid[offset + 1].Width, grid[offset + 1].Height, _tint);
                    }
                    else
                    {
                        grid[offset + 1].Draw(x, y, Width - grid[offset + 2].Width - x, grid[offset + 1].Height, _tint);
                    }
                }

                grid[offset + 2].Draw(Width - grid[offset + 2].Width, y, grid[offset + 2].Width, grid[offset + 2].Height, _tint);
            }
        }
        #endregion
    }
}
