/*
 * Builds a drop-down icon picker from an enum: the constructor checks its inputs and finds the
 * default and current icon positions, then InitDropDownPanel lays every icon out as a button in
 * one grid and hands that grid to the inherited list as its only item. Tapping an icon runs
 * ImageClicked, which shows that icon on the button, raises ImageSelected and closes the drop-down
 * as cancelled. ReinitImages swaps the icon set and rebuilds the grid, keeping the default and
 * selected icons where the new set still holds them. ImageSelectorItemsPopup is a separate popup
 * with its own grid of theme icons and raises its own ImageSelected.
 */
using System;
using System.Linq;
using com.fentetro.nevo.render;
using System.Collections.Generic;
using System.Drawing;

namespace FENTETRO.Nevo.Controls
{
	/// <summary>
	/// Drop-down that shows one grid of equally sized themed icons as its single list item; T must
	/// be an enum naming the icons.
	/// </summary>
	public class ImageSelector<T> : DropDownButton where T : struct, IComparable, IConvertible, IFormattable
	{
		public delegate void ImageSelectedEventHandler(T selectedImage);

		public event ImageSelector<T>.ImageSelectedEventHandler ImageSelected;

		public event EmptyDelegate ImageSelectorClosed;

		private const int ItemsPerRow = 4;
		private int _currentImgIndex;

		private Theme _currentTheme;

		private Texture _defaultImage;

		private int _defaultImgIndex;

		private T [ ] _icons;

		private T _selectedIcon;

		private ThemeManager _themes;
		private Size _imageSize = Size.Empty;
		/// <summary>
		/// Column count of the grid; set by the constructor and recomputed by ReinitImages.
		/// </summary>
		private int _itemsPerRow = ItemsPerRow;

		public ImageSelector(IEnumerable<T> images, T defaultIcon, T currentIcon,
			ThemeManager themes, Theme currentTheme,
			int imagesListWidth, int imagesListHeight, int itemsPerRow)
			: base(themes.AppTheme)
		{

			if (!typeof(T).IsEnum)
			{
				throw new ArgumentException("T must be only an enumerated type");
			}
			if (themes == null)
			{
				throw new ArgumentNullException("themes");
			}
			if (currentTheme == null)
			{
				throw new ArgumentException("current theme");
			}
			if (images == null || images.Count() == 0)
			{
				throw new ArgumentNullException();
			}

			_currentTheme = currentTheme;
			// The default icon's texture fixes the size of every grid cell and the bounds the list
			// size checks below compare against.
			_defaultImage = _currentTheme[defaultIcon];
			_imageSize = new Size(_defaultImage.Width, _defaultImage.Height);
			// Non-positive itemsPerRow falls back to 4.
			_itemsPerRow = itemsPerRow > 0 ? itemsPerRow : ItemsPerRow;

			if (imagesListWidth < _defaultImage.Width)
			{
				throw new ArgumentException("Images list width must not be less then this image selector items width.");
			}
			if (imagesListHeight < _defaultImage.Height)
			{
				throw new ArgumentException("Images list width must not be less then this image selector items height.");
			}

			_icons = images.ToArray();
			_themes = themes;

			// These images serve only the size check below; the grid builds its own.
			Image[] themeToImageCollection = images.Select(t => new Image(_currentTheme[t])).ToArray();

			// Grid sizing assumes every icon matches the default icon's size.
			if (themeToImageCollection.Any(f => f.Width != _defaultImage.Width) ||
				themeToImageCollection.Any(f => f.Height != _defaultImage.Height))
			{
				throw new ArgumentException("All items in images collection must have the same width and height as default image.");
			}

			// Matched by name; if absent this equals the count of images and later indexing fails.
			_defaultImgIndex = images.TakeWhile(icon => !icon.ToString().Equals(defaultIcon.ToString())).Count();

			// -1 means "use the default index".
			_currentImgIndex = !defaultIcon.ToString().Equals(currentIcon.ToString()) ?
				images.TakeWhile(icon => !icon.ToString().Equals(currentIcon.ToString())).Count() : -1;

			// Left alignment opens the popup from the button's left edge.
			_list.Padding = 0;
			ListAligment = Alignment.Left;

			InitDropDownPanel();
		}

		public Size ImageSize
		{
			get { return _imageSize; }
			set { _imageSize = value; }
		}

		/// <summary>
		/// The setter only stores the value; the button image changes only through SetButton or
		/// Reset.
		/// </summary>
		public new T SelectedImage
		{
			get { return _selectedIcon; }
			set { _selectedIcon = value; }
		}

		private void ImageClicked(Button sender)
		{
			// Tag was set to the icon when the grid was built, so the cast returns the tapped
			// icon.
			_selectedIcon = (T)sender.Tag;
			SetButton(_selectedIcon);

			if (ImageSelected != null)
			{
				ImageSelected(_selectedIcon);
			}

			// Closing with false reports Cancel to MenuClosed, even though an icon was just
			// chosen.
			ShowDropDown(false);
		}

		private void InitDropDownPanel()
		{
			// Ceiling division: 10 icons with 4 per row gives 3 rows.
			int rows = _icons.Length % _itemsPerRow == 0 ? _icons.Length / _itemsPerRow : (_icons.Length / _itemsPerRow) + 1;
			// 10 px padding on each side of each column: 4 icons of 32 px give 4*32 + 50 = 178.
			var imagesGrid = new FlowPanel(_imageSize.Width * _itemsPerRow + (10 * (_itemsPerRow + 1)),
											_imageSize.Height * rows + ((10 * rows) + 1))
			{
				Padding = new Size(10, 10)
			};

			Shape focus = new Shape(_imageSize.Width, _imageSize.Height, ShapeType.Rectangle, Color.Black);
			var images = new List<Drawable>(_icons.Length);

			foreach (T icon in _icons)
			{
				var image = new Image(_currentTheme[icon]);
				image.Width = _imageSize.Width;
				image.Height = _imageSize.Height;

				// One black rectangle instance is shared by every icon button.
				var imageWithFocusOnPress = new Button(focus, focus, image, new Text(_themes.AppTheme.GetFontFor(this), string.Empty));
				imageWithFocusOnPress.Width = _imageSize.Width;
				imageWithFocusOnPress.Tag = icon;
				imageWithFocusOnPress.Clicked += ImageClicked;
				images.Add(imageWithFocusOnPress);
			}

			imagesGrid.Add(images);

			// AddList starts its width from this item width, so the list is at least as wide as
			// the grid.
			_list.ItemSize = new Size(imagesGrid.Width, _list.ItemSize.Height);
			SetList(new List<Drawable> { imagesGrid });

			// Re-enabled after SetList, which turns off event handling on items, so icon buttons
			// get taps.
			imagesGrid.CanHandleEvents = true;

			// Index into _icons, not the list, which only has one item (the grid).
			SelectedIndex = (_currentImgIndex == -1) ?
													_defaultImgIndex : _currentImgIndex;

			SetImageButton(new Image(_currentTheme[_icons[SelectedIndex]]));

			_selectedIcon = _icons[SelectedIndex];
		}

		private void SetImageButton(Image image)
		{
			// The button becomes the icon's width plus the arrow's width. With Point.Empty the
			// arrow then sits in that extra strip: a 32 px icon and a 16 px arrow give a 48 px
			// button with the arrow at x 32.
			SetButton(image);
			SetArrowPosition(Point.Empty);
		}

		protected override void PopupClosed(Popup p)
		{
			// The base handler runs first, so the selection and MenuClosed are handled before
			// ImageSelectorClosed is raised.
			base.PopupClosed(p);

			if (ImageSelectorClosed != null)
			{
				ImageSelectorClosed();
			}
		}

		public void ReinitImages(T[] icons)
		{
			// Read before _icons is replaced, so the default icon can be found again in the new
			// set.
			T defaultIcon = _icons[_defaultImgIndex];
			_icons = icons;
			// Array.IndexOf compares enum values, whereas the constructor matches icons by name.
			int defaultIndex = Array.IndexOf(_icons, defaultIcon);
			_defaultImgIndex = defaultIndex >= 0 ? defaultIndex : 0;
			int currentIndex = Array.IndexOf(_icons, _selectedIcon);
			_currentImgIndex = currentIndex >= 0 ? currentIndex : -1;
			// Caps columns at 4; fewer icons use one row of exactly that many.
			_itemsPerRow = _icons.Count() > ItemsPerRow ? ItemsPerRow : _icons.Count();

			InitDropDownPanel();
		}

		public new void Reset()
		{
			int i = _defaultImgIndex;
			// Puts back the default icon computed at construction or by the last ReinitImages.
			SelectedIndex = i;
			_selectedIcon = _icons[i];

			SetImageButton(new Image(_currentTheme[_icons[SelectedIndex]]));
		}

		public void SetButton(T icon)
		{
			Image img = new Image(_currentTheme[icon]);
			// IndexOf gives -1 for an icon not in _icons, and the following index then throws.
			SelectedIndex = _icons.ToList().IndexOf(icon);
			_selectedIcon = _icons[SelectedIndex];

			SetImageButton(img);
		}
	}

	public class ImageSelectorItemsPopup : Popup
	{
		private readonly FlowPanel _itemsGrid;

		public ImageSelectorItemsPopup(int width, int height,
			IEnumerable<NevoTheme.Icons> images, ThemeManager themes) : base(width, height)
		{
			if (themes == null)
			{
				throw new ArgumentNullException("themes");
			}

			if (images == null || images.Count() == 0)
			{
				throw new ArgumentNullException("images");
			}

			_itemsGrid = new FlowPanel(Width, Height);
			foreach (NevoTheme.Icons icon in images)
			{
				Image image = new Image(themes.AppTheme[icon]);
				// The same image serves all three button states, and the Tag carries the icon that
				// OnImageSelected casts back.
				NevoButton button = new NevoButton(image, image, image, new Text(themes.AppTheme.GetFontFor(this), string.Empty));
				button.Tag = icon;
				button.Clicked += OnImageSelected;
				_itemsGrid.Add(button);
			}

			Add(0, 0, _itemsGrid);
		}

		public event ImageSelectedHandler ImageSelected;

		public delegate void ImageSelectedHandler(NevoTheme.Icons selectedIcon);

		private void OnImageSelected(Button sender)
		{
			if (ImageSelected != null)
				ImageSelected((NevoTheme.Icons)sender.Tag);
		}
	}
}
