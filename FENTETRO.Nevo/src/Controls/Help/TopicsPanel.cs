/*
 * Left column of the help window: a filter text box at the top, a vertical list showing five topic
 * rows, and a support forum button at the bottom. SetTopicsList stores the title-to-text
 * dictionary and fills the list with its keys. A list selection is mapped by index to a title,
 * then by title to its text, which is raised through TopicSelected.
 */
using System.Collections.Generic;
using System.Drawing;
using com.fentetro.nevo.render;
using System.Linq;

namespace FENTETRO.Nevo.Controls.Help
{
    internal class TopicsPanel : Panel
    {
        private static readonly Color ITEMS_BG_COLOR = Color.FromArgb(63, 63, 63);
        private readonly int _itemHeight;
        private readonly ListPanel _lpTopics;
        private readonly ThemeManager _themes;
        private readonly int _verticalSpacing;
        /// <summary>
        /// Titles in the same order as the list rows, so a selected index maps directly to its
        /// title.
        /// </summary>
        private List<string> _titles;
        private Dictionary<string, string> _topics;

        public TopicsPanel(ThemeManager themes, int width, int height, int itemHeight)
            : base(width, height)
        {
            _themes = themes;
            _itemHeight = itemHeight;
            _verticalSpacing = 3;
            AddFilter();

            // Tall enough for five rows and the four gaps between them: with itemHeight 70 and
            // spacing 3 that is 350 + 12 = 362.
            _lpTopics = new ListPanel(width, (itemHeight * 5) + (_verticalSpacing * 4), Orientation.Vertical);
            _lpTopics.ItemSize = new Size(width, _itemHeight);
            _lpTopics.Padding = _verticalSpacing;
            _lpTopics.IndexSelected += TopicsIndexSelected;

            // The list begins one row plus one gap down, just below the filter row.
            Add(0, _itemHeight + _verticalSpacing, _lpTopics);

            AddSupportForumButton();
        }



        private void AddFilter()
        {
            Panel filterPan = new Panel(Width, _itemHeight);
            filterPan.Add(0, 0, new Shape(Width, _itemHeight, ShapeType.Rectangle, ITEMS_BG_COLOR));
            // The filter box is inset by the spacing on both sides; no handler is attached to it.
            var tbFilter = new NevoInputText(_themes.AppTheme, Width - _verticalSpacing * 2);
            tbFilter.Reset(NevoResourceManager.GetString("Txt_HelpFilterHint"), string.Empty);
            filterPan.AddControl(tbFilter, Alignment.CenterX, Alignment.CenterY, 0, 0, 0);

            Add(0, 0, filterPan);
        }

        private void AddSupportForumButton()
        {
            Button btnSuppForum = new Button(new Shape(Width, _itemHeight, ShapeType.Rectangle, HelpWindow.BorderColor), null, null,
                                             new Text(_themes.AppTheme.GetFontFor(this),
                                                      NevoResourceManager.GetString("Bt_SuppForum")));
            btnSuppForum.Clicked += SupportForumClicked;
            // Pinned to the panel's bottom edge, one row high.
            Add(0, Height - _itemHeight, btnSuppForum);
        }

        private void InitTopicsList(List<string> titles, bool needDraw = false)
        {
            // The list is cleared before refilling, so calling this again replaces the rows rather
            // than adding to them.
            _lpTopics.Clear();
            _titles = titles;

            foreach (var title in titles)
            {
                var topicTitle = new TopicTitle(new Shape(Width, _itemHeight, ShapeType.Rectangle, ITEMS_BG_COLOR),
                                                new Text(_themes.AppTheme.GetFontFor(this), title));

                _lpTopics.Add(topicTitle);
            }

            // No row starts selected, so no topic text is sent until the user picks one.
            _lpTopics.SelectedIndex = -1;
            if (needDraw)
            {
                _lpTopics.Draw(0);
            }
        }

        private void SetTopicInformation(string title)
        {
            // A title that is not in the dictionary raises nothing.
            if (_topics.ContainsKey(title))
            {
                string info = _topics[title];
                if (TopicSelected != null)
                {
                    TopicSelected(info);
                }
            }
        }

        private void SupportForumClicked(Button sender)
        {
        }

        private void TopicsIndexSelected(int i)
        {
            // The bounds check drops -1 and any index past the title list; _titles is only
            // non-null after SetTopicsList has also set _topics.
            if (_titles != null && i >= 0 && i < _titles.Count)
            {
                SetTopicInformation(_titles[i]);
            }
        }

        #region Public Interface
        public void SetTopicsList(Dictionary<string, string> topics)
        {
            _topics = topics;
            var titles = new List<string>(topics.Count);
            // A null dictionary throws at topics.Count; titles follow the dictionary's enumeration
            // order.
            titles.AddRange(topics.Select(topic => topic.Key));

            InitTopicsList(titles);
        }
        #endregion

        #region events
        public event StringDelegate TopicSelected;
        #endregion
    }
}
