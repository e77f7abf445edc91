/*
 * A list row built as a button. Active rows have a normal and a selected background, optional left
 * and right icons, a tag and a click handler. Rows made with the text-only constructor are
 * inactive: they show a grey band and ignore Click.
 */
using System.Drawing;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.SetupWizard
{
	public class ListButtonItem : Button
	{
		private const int DefaultIconMargin = 20;
		private const int DefaultIconWidth = 32;
		private const int DefaultNotActiveShapeMargin = 3;

		private bool _isActiveButton = true;

		private Image _leftIcon;
		private Image _rightIcon;

		public ListButtonItem(int width, int height, GLFont font, string text, object tag, Image leftIcon, Image rightIcon, ButtonDelegate clicked)
			: base(new Shape(width, height, ShapeType.Box, NevoTheme.LandingItemBackgroundColor), 
				   new Shape(width, height, ShapeType.Box, NevoTheme.ItemSelectedBackgroundColor), 
				   null,
				   new Text(font, text))
		{
			_leftIcon = leftIcon;
			_rightIcon = rightIcon;
			HorizontalAlignment = Alignment.Center;
			Tag = tag;

			if (clicked != null)
			{
				Clicked += clicked;
			}

			if (_leftIcon != null)
			{				
				// Centres the icon in a 32 px slot 20 px from the left; a 24 px icon lands at x =
				// 20 + 4 = 24.
				int x = DefaultIconMargin + (DefaultIconWidth - _leftIcon.Width) / 2;
				Add<Image>(x, CenterY - _leftIcon.CenterY, _leftIcon);
			}

			if (_rightIcon != null)
			{
				// Mirrors the left slot from the right edge; a 500 px row with a 24 px icon gives
				// x = 500 − 24 − 24 = 452.
				int x = Width - _rightIcon.Width - (DefaultIconMargin + (DefaultIconWidth - _rightIcon.Width) / 2);
				Add<Image>(x, CenterY - _rightIcon.CenterY, _rightIcon);
			}
		}

		public ListButtonItem(int width, int height, GLFont font, string text, object tag, Image leftIcon, ButtonDelegate clicked)
			: this(width, height, font, text, tag, leftIcon, null, clicked)
		{
		}

		public ListButtonItem(int width, int height, GLFont font, string text, object tag, ButtonDelegate clicked)
			: this(width, height, font, text, tag, null, null, clicked)
		{
		}

		/// <summary>
		/// Inactive row: no tag or handler, and the up and down states use the same drawing, so
		/// pressing shows no change.
		/// </summary>
		public ListButtonItem(int width, int height, GLFont font, string text)
			: base(GetNotActiveButtonShape(width, height),
				   GetNotActiveButtonShape(width, height),
				   null,
				   new Text(font, text))
		{
			_isActiveButton = false;
		}

		public bool IsActiveButton
		{
			get
			{
				return _isActiveButton;
			}
		}

		private static Drawable GetNotActiveButtonShape(int width, int height)
		{
			Shape backgroundShape = new Shape(width, height, ShapeType.Box, NevoTheme.LandingItemBackgroundColor);
			// The band is half the height plus 3 and centred vertically; a 50 px row gives a 28 px
			// band at y = 25 − 14 = 11.
			Shape brandsTypesLetterIndexShape = new Shape(width, (height / 2) + DefaultNotActiveShapeMargin, ShapeType.Box, Color.Gray);
			Panel root = new Panel(width, height);
			root.Add<Shape>(0, 0, backgroundShape);
			root.Add<Shape>(0, root.CenterY - brandsTypesLetterIndexShape.CenterY, brandsTypesLetterIndexShape);
			return root;
		}

		/// <summary>
		/// Swaps which background shows; nothing here clears the pressed state again.
		/// </summary>
		private void SetSelectedState(bool isSelected)
		{
			_pressed = isSelected;
			_up.Visible = !isSelected;
			_down.Visible = isSelected;
		}


		/// <summary>
		/// Inactive rows ignore the call; active ones show as selected and raise Clicked with point
		/// (0, 0).
		/// </summary>
		public void Click()
		{
			if (_isActiveButton)
			{
				SetSelectedState(true);
				FireClickedEvent(0, 0);
			}
		}
	}
}
