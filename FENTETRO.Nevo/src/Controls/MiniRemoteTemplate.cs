/*
 * Shows a device's key pages as a vertical strip of toggle images over a mini-remote background,
 * with an arrow that marks the selected page. SetTheme adds the background once and then rebuilds
 * the strip from _device.Pages sorted by Order. A subclass must assign _device before calling
 * SetTheme, or the strip stays empty. Picking a strip entry makes that page the device's
 * DefaultPage, moves the arrow and raises IndexSelected. Every drop puts the toggles back in Order
 * sequence, so dragging never keeps a new order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Enums;

namespace FENTETRO.Nevo.Controls
{
    public abstract class MiniRemoteTemplate : Panel
    {
        /// <summary>
        /// Used both as the list's item height and as the arrow's step per index.
        /// </summary>
        private const int PageHeight = 66;
        protected ListPanel _pages;
        protected Image _remote;
        protected ThemeManager _themes;
        protected Device _device;
        protected Image _arrowIcon;
        protected List<Page> _sortedPageList;
        protected Toggle _selectedPage;
        protected bool _isFiredContextMenuEvent = false;
        protected int _draggedIndex = 0;

        public MiniRemoteTemplate(ThemeManager themes, GLFont font)
            : base(RemoteTheme.Width, RemoteTheme.Height)
        {
            _themes = themes;
            // A height of 264 is exactly four items of 66, which matches FitVisibleItems(4) below.
            _pages = new ListPanel(RemoteTheme.Width, 264, Orientation.Vertical);
            _pages.ClipControls = false;
            _pages.ItemSize = new Size(RemoteTheme.Width, PageHeight);
            _pages.Padding = 0;
            _pages.FitVisibleItems(4);
            _pages.SelectedIndex = 0;
            Add(0, 32, _pages);

            _arrowIcon = new Image(themes.AppTheme[NevoTheme.MiniRemote.miniremote_arrow]);
            Add(_pages.Right, 65, _arrowIcon);

            _pages.IndexSelected += OnPagesIndexSelected;
            // Removing the handlers before adding them leaves exactly one subscription each, even
            // if these lines run again.
            _pages.IndexDragged -= PageList_Dragged;
            _pages.IndexDropped -= PageList_Dropped;
            _pages.IndexDragged += PageList_Dragged;
            _pages.IndexDropped += PageList_Dropped;
        }

        public bool AllowSorting
        {
            get { return _pages.AllowSorting; }
            set { _pages.AllowSorting = value; }
        }

        private void AddKeyGroup(ButtonTheme buttonTheme, Page page)
        {
            Image buttonPageImage = GetButtonPageImage(page.Label);
            if (buttonPageImage != null)
            {
                // The Page is kept in Tag so that selection and the reorder rollback can read it
                // back from the toggle.
                Toggle t = new Toggle(null, buttonPageImage, null, null);
                t.Tag = page;
                _pages.Add(t).CanHandleEvents = false;
            }
        }

        /// <summary>
        /// Labels are matched exactly and case-sensitively; any unknown label gets the menu-keys
        /// image, the same one as "Nav".
        /// </summary>
        private Image GetButtonPageImage(string pageLabel)
        {
            NevoTheme.MiniRemote imageId = NevoTheme.MiniRemote.miniremote_menukeys;

            switch (pageLabel)
            {
                case "Nav":
                    imageId = NevoTheme.MiniRemote.miniremote_menukeys;
                    break;
                case "Transport":
                    imageId = NevoTheme.MiniRemote.miniremote_transportkeys;
                    break;
                case "Digits":
                    imageId = NevoTheme.MiniRemote.miniremote_digitkeys;
                    break;
                case "Advanced":
                    imageId = NevoTheme.MiniRemote.miniremote_advanced;
                    break;
                default:
                    break;
            }

            return new Image(_themes.AppTheme[imageId]);
        }

        /// <summary>
        /// _device must already be set, and the cast yields null if the item's Tag is not a Page.
        /// </summary>
        private void OnPagesIndexSelected(int i)
        {
            _device.DefaultPage = _pages[i].Tag as Page;
            _selectedPage = _pages[i] as Toggle;
            FireIndexSelected(i);
        }

        protected void FireIndexSelected(int i)
        {
            // The arrow's Y follows the index, so index 2 gives 63 + 2 * 66 = 195.
            _arrowIcon.Y = 63 + i * PageHeight;
            if (IndexSelected != null)
            {
                IndexSelected(i);
            }
        }

        /// <summary>
        /// If _device is null nothing happens, and the existing entries are left as they are.
        /// </summary>
        protected void InitKeyGroupPagesByDevice(ButtonTheme buttonTheme)
        {
            if (_device != null)
            {
                //Sorting by Page.Order field.
                _sortedPageList = _device.Pages.ToList().OrderBy(p => p.Order).ToList();
                this._pages.Clear();
                foreach (Page page in _sortedPageList)
                {
                    this.AddKeyGroup(buttonTheme, page);
                }
            }
        }

        #region Drag Drop Functions

        protected virtual void PageList_Dragged(int i)
        {
            _draggedIndex = i;
        }

        protected virtual void PageList_Dropped(int i)
        {
            // Both branches reset _draggedIndex and restore the Order sequence; only the
            // context-menu branch also clears its flag.
            if (!_isFiredContextMenuEvent)
            {
                RollbackUnnecessaryListReorder();
                _draggedIndex = 0;
            }
            else
            {
                _draggedIndex = 0;
                _isFiredContextMenuEvent = false;
                RollbackUnnecessaryListReorder();
            }

            NevoSmart.Instance.RequestRedraw();
        }

        protected void RollbackUnnecessaryListReorder()
        {
            // Every item must be a Toggle whose Tag is a Page, or the cast throws. OrderBy is
            // stable, so toggles with equal Order keep their current relative order. For example,
            // Orders 2, 0, 1 after a drag go back to 0, 1, 2.
            List<Toggle> sortedToggleList = _pages.Cast<Toggle>().Select(p => p).OrderBy(p => ((Page)p.Tag).Order).ToList();

            _pages.Clear();

            foreach (Toggle toggle in sortedToggleList)
            {
                _pages.Add(toggle);
            }
        }

        #endregion

        /// <summary>
        /// The colour starts as white. A Silver remote takes black only when the button theme is
        /// named Black, so Silver with White buttons stays white.
        /// </summary>
        public static Color GetMoreColor(RemoteTheme remotes, ButtonTheme buttons)
        {
            Color more = Color.White;

            if (remotes.Name == RemoteThemeType.Black.ToString())
            {
                more = Color.White;
            }
            if (remotes.Name == RemoteThemeType.White.ToString())
            {
                more = Color.Black;
            }
            if (remotes.Name == RemoteThemeType.Silver.ToString())
            {
                more = buttons.Name == RemoteThemeType.Black.ToString() ? Color.Black : Color.White;
            }
            return more;
        }

        public void SetTheme(RemoteTheme remotes, ButtonTheme buttons, string label, RemoteShapeType shapeId)
        {
            // The background is created only on the first call and is inserted at index 0 instead
            // of being appended after the list and the arrow.
            if (_remote == null)
            {
                _remote = new Image(_themes.AppTheme[NevoTheme.MiniRemote.miniremote]);
                Insert(0, 0, _remote, 0);
            }

            this.InitKeyGroupPagesByDevice(buttons);
        }

        #region public events

        public event IntDelegate IndexSelected;

        #endregion
    }
}
