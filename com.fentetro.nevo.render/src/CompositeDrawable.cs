/*
 * Draws a frame from a 3x3 grid of textures indexed row by row (0-2 top, 3-5 middle, 6-8 bottom),
 * or from a single row of three. Each row draws its left and right pieces at the edges and fills
 * the space between with the middle piece, stretched when Scale is true and tiled otherwise.
 * Middle rows repeat down to the bottom row. Without Scale, setting Width or Height rounds up to
 * whole middle tiles.
 */
using System;
using System.Drawing;

namespace com.fentetro.nevo.render
{
	/// <summary>
	/// CompositeDrawable allows you to create a drawable from a series of textures,
	/// nine slice scaling. http://en.wikipedia.org/wiki/9-slice_scaling
	/// </summary>
	public class CompositeDrawable: Drawable
	{
		#region Constructors
		public CompositeDrawable(Texture left, Texture center, Texture right) : base()
		{
			grid[0] = left;
			grid[1] = center;
			grid[2] = right;
			Height = center.Height;
		}

		public CompositeDrawable(Texture tl, Texture tc, Texture tr, Texture ml, Texture mc, Texture mr,
			Texture bl, Texture bc, Texture br) : base()
		{
			grid[0] = tl;
			grid[1] = tc;
			grid[2] = tr;
			grid[3] = ml;
			grid[4] = mc;
			grid[5] = mr;
			grid[6] = bl;
			grid[7] = bc;
			grid[8] = br;
		}
		#endregion

		#region Fields
		/// <summary>
		/// Read when Width or Height is set, so set it before the size.
		/// </summary>
		public bool Scale = false;
		protected Texture[] grid = new Texture[9];
		#endregion

		#region Properties
		public override int Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				int height = value;
				
				if (!Scale && grid[3] != null && grid[4] != null)
				{
					int diff = height - grid[3].Height - grid[5].Height;
					height = grid[3].Height + grid[5].Height + (int)Math.Ceiling((double)diff / (double)grid[4].Height) *
					grid[4].Height;
				}
				
				base.Height = height;
			}
		}

		public override int MarginBottom
		{
			get
			{
				if (grid[6] != null)
				{
					return grid[6].Height;
				}
				return 0;
			}
		}

		public override int MarginLeft
		{
			get
			{
				return grid[0].Width;
			}
		}

		public override int MarginRight
		{
			get
			{
				return grid[2].Width;
			}
		}

		public override int MarginTop
		{
			get
			{
				if (grid[3] != null)
				{
					return grid[0].Height;
				}
				return 0;
			}
		}

		public override int Width
		{
			get
			{
				return base.Width;
			}
			set
			{
				int width = value;
				
				if (!Scale && grid[0] != null && grid[1] != null)
				{
					int diff = width - grid[0].Width - grid[2].Width;
					// Example: with caps of 10 and 10 and a 16-wide tile, asking for 95 gives diff
					// 75 and ceil(75 / 16) = 5 tiles, so the width becomes 10 + 10 + 80 = 100.
					width = grid[0].Width + grid[2].Width + (int)Math.Ceiling((double)diff / (double)grid[1].Width) *
					grid[1].Width;
				}
				
				base.Width = width;
			}
		}
		#endregion

		#region Protected Methods
		protected virtual void DrawRow(int offset, int y)
		{
			grid[offset].Draw(0, y);
			if (grid[offset + 1] != null)
			{
				if (Scale)
				{
					grid[offset + 1].Draw(grid[offset].Width, y, Width - grid[offset].Width - grid[offset + 2].Width,
						grid[offset + 1].Height, Color.White);
				}
				else
				{
					for (int xx = grid[offset].Width; xx < Width - grid[offset + 2].Width; xx += grid[offset + 1].Width)
					{
						if (xx + grid[offset + 1].Width <= Width - grid[offset + 2].Width)
						{
							grid[offset + 1].Draw(xx, y);
						}
						else
						{
							// A tile that would run past the right piece gets only the remaining
							// width. With Scale on and Width 95, tiles start at 10, 26, 42, 58 and
							// 74, and the one at 74 is drawn 11 wide.
							grid[offset + 1].Draw(xx, y, Width - grid[offset + 2].Width - xx, grid[offset + 1].Height,
								Color.White);
						}
					}
				}
			}
			grid[offset + 2].Draw(Width - grid[offset + 2].Width, y);
		}
		#endregion

		#region Public Methods
		public CompositeDrawable Clone(int w)
		{
			// The initializer sets Width after construction, with Scale at its default of false,
			// so the width is rounded to whole tiles.
			return new CompositeDrawable(grid[0], grid[1], grid[2]){
				Width = w
			};
		}

		public CompositeDrawable Clone(int w, int h)
		{
			return new CompositeDrawable(grid[0], grid[1], grid[2], grid[3], grid[4], grid[5], grid[6], grid[7], grid[8]){
				Width = w,
				Height = h
			};
		}

		public CompositeDrawable CloneWithOtherTint(Color tint)
		{
			// Only the top row is copied, and Tint is set on the Texture.Clone results rather than
			// on this drawable's own textures.
			CompositeDrawable clone = new CompositeDrawable(grid[0] != null ? grid[0].Clone() : null, grid[1] != null ?
				grid[1].Clone() : null, grid[2] != null ? grid[2].Clone() : null);

			foreach (Texture ds in clone.grid)
			{
				if (ds != null)
				{
					ds.Tint = tint;
				}
			}

			clone.Width = Width;

			return clone;
		}

		public override bool Draw(int deltaMs)
		{
			// top
			DrawRow(0, 0);
			// middle
			if (grid[3] != null)
			{
				// Middle rows start below the top row and step by the middle-left height, stopping
				// before the bottom row. Any grid with a middle row also needs a bottom row.
				for (int yy = grid[0].Height; yy < Height - grid[6].Height; yy += grid[3].Height)
				{
					DrawRow(3, yy);
				}
			}
			// bottom
			if (grid[6] != null)
			{
				DrawRow(6, Height - grid[6].Height);
			}
			return false;
		}
		#endregion
	}
} // namespace com.fentetro.nevo.render
