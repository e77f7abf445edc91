/*
 * Shows a drop-down for picking a program-guide category, with one button per entry in the
 * ProgramCategories table. Each button has a normal look and a highlighted look, made from a
 * category icon plus a localized label, and its Tag holds the ProgramCategory. Category and the
 * two icon properties read that Tag from the current selection, and they get new icon images from
 * GetCategoryImage on each access. ShowDropDown syncs the pressed state so only the selected
 * button looks pressed.
 */
using System.Collections.Generic;
using System.Text;
using FENTETRO.Nevo.Controls.EPG;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.ObjectStore;
using FENTETRO;
using FENTETRO.NevoCommon;
using FENTETRO.Services;
using FENTETRO.Nevo.Interfaces;
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Controls.Menu
{
	public class ProgramGuideMenuOptions : MenuOptions
	{
		private const int ItemWidth = 300;
		/// <summary>
		/// Keys are resource-string names used for the labels. The menu's order follows this
		/// dictionary's enumeration, and the Tag values come from its values.
		/// </summary>
		private static readonly Dictionary<string, ProgramCategory> ProgramCategories = new Dictionary<string, ProgramCategory>()
		{
			{"ProgramCategory_AllShows", ProgramCategory.ALLSHOWS},
			{"ProgramCategory_MyShows", ProgramCategory.USER},
			{"ProgramCategory_News", ProgramCategory.NEWS},
			{"ProgramCategory_Sports", ProgramCategory.SPORTS},
			{"ProgramCategory_Movies", ProgramCategory.MOVIES}
		};

		public ProgramGuideMenuOptions(NevoTheme theme) : base(theme)
		{
			_theme = theme;
			// Shows five rows at a time, the same as the number of categories in the table.
			VisibleItems = 5;
			Init(theme);
		}

		public ProgramCategory Category
		{
			get
			{
				// With no selection (a negative index), the getter falls back to ALLSHOWS.
				ProgramCategory item = ProgramCategory.ALLSHOWS;
				if (SelectedIndex >= 0)
					item = (ProgramCategory)_list[SelectedIndex].Tag;
				return item;
			}
		}

		public Image CurrentIcon
		{
			get
			{
				Image item = null;
				if (SelectedIndex >= 0)
				{
					// Builds new Image instances on every read, because GetCategoryImage
					// constructs them rather than caching them.
					ProgramCategory category = (ProgramCategory)(_list[SelectedIndex] as Button).Tag;
					Image tempImage;
					GetCategoryImage(category, out item, out tempImage);
				}
				return item;
			}
		}

		public Image CurrentIconHighlighted
		{
			get
			{
				Image item = null;
				if (SelectedIndex >= 0)
				{
					ProgramCategory category = (ProgramCategory)(_list[SelectedIndex] as Button).Tag;
					Image tempImage;
					GetCategoryImage(category, out tempImage, out item);
				}
				return item;
			}
		}

		void Init(NevoTheme theme)
		{
			List<Drawable> items = new List<Drawable>();
			foreach (KeyValuePair<string, ProgramCategory> pair in ProgramCategories)
			{
				Image icon;
				Image iconHighlighted;
				GetCategoryImage(pair.Value, out icon, out iconHighlighted);

				Text normalText = new Text(theme.GetFontFor(NevoTheme.Elements.MenuBar), NevoResourceManager.GetString(pair.Key));
				Text highlightedText = new Text(theme.GetFontFor(NevoTheme.Elements.MenuBar), NevoResourceManager.GetString(pair.Key));
				// Only the highlighted copy of the label is tinted with the selection color; the
				// normal copy keeps the font's default look.
				highlightedText.Tint = NevoTheme.ItemSelectedBackgroundColor;
				ImageText normal = new ImageText(icon, normalText, ItemWidth, 48);
				ImageText highlighted = new ImageText(iconHighlighted, highlightedText, ItemWidth, 48);
				Button button = new Button(normal, highlighted, null, null);
				button.Tag = pair.Value;
				button.HorizontalAlignment = Alignment.Center;
				items.Add(button);
			}
			SetList(items);
		}

		/// <summary>
		/// Both out images are always assigned. A category with no case of its own falls back to
		/// the all-shows pair.
		/// </summary>
		public void GetCategoryImage(ProgramCategory category, out Image normal, out Image selected)
		{
			normal = null;
			selected = null;
			switch (category)
			{
				case ProgramCategory.ALLSHOWS:
					normal = new Image(_theme[NevoTheme.Setup.allshows]);
					selected = new Image(_theme[NevoTheme.Setup.allshows_blue]);
					break;

				case ProgramCategory.USER:
					normal = new Image(_theme[NevoTheme.Setup.myshows]);
					selected = new Image(_theme[NevoTheme.Setup.myshows_blue]);
					break;

				case ProgramCategory.MOVIES:
					normal = new Image(_theme[NevoTheme.Setup.movies]);
					selected = new Image(_theme[NevoTheme.Setup.movies_blue]);
					break;

				case ProgramCategory.NEWS:
					normal = new Image(_theme[NevoTheme.Setup.news]);
					selected = new Image(_theme[NevoTheme.Setup.news_blue]);
					break;

				case ProgramCategory.SPORTS:
					normal = new Image(_theme[NevoTheme.Setup.sports]);
					selected = new Image(_theme[NevoTheme.Setup.sports_blue]);
					break;

				default:
					normal = new Image(_theme[NevoTheme.Setup.allshows]);
					selected = new Image(_theme[NevoTheme.Setup.allshows_blue]);
					break;
			}
		}

		public override void ShowDropDown(bool show)
		{
			base.ShowDropDown(show);
			// Requires SelectedIndex to be a valid index into _list when the drop-down is toggled.
			Button selected = _list[SelectedIndex] as Button;
			foreach (Drawable item in _list)
			{
				Button button = item as Button;
				if (button != null)
				{
					if (button == selected)
					{
						((Button)selected).IsPressed = true;
					}
					else
					{
						button.IsPressed = false;
					}
				}
			}
		}
	}
}
