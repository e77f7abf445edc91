using System.Collections.Generic;
using System.Linq;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.Menu;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Views.Interfaces;

namespace FENTETRO.Nevo.Views
{
    /// <summary>
    /// Horizontal row of popup menu items.
    /// </summary>
    public class ControlPopupMenuView : Panel, IControlPopupMenuView, IView
    {
        private List<ControlPopupMenuItem> _menuItems = new List<ControlPopupMenuItem>();

        #region Constructors

        public ControlPopupMenuView(int width, int height)
            : base(width, height)
        {
        }
        #endregion

        #region Properties

        public List<ControlPopupMenuItem> MenuItems
        {
            get { return _menuItems; }
            set { _menuItems = value; }
        }

        #endregion

        #region Public Methods

        public void AddItem(ControlPopupMenuItem menuItem)
        {
            if (menuItem != null)
            {
                _menuItems.Add(menuItem);

                // Placed one item width per item already present, so the first item sits at the
                // left edge.
                Add(menuItem.Width*(_menuItems.Count - 1), 0, menuItem);
            }
            else
                throw new System.NullReferenceException();
        }

        /// <summary>
        /// Removes the item from the list and the panel, and moves the items after it one slot
        /// left. Negative indexes throw from the list.
        /// </summary>
        public void RemoveItem(int index)
        {
            if (_menuItems.Count > index)
            {
                Remove(_menuItems[index]);
                _menuItems.RemoveAt(index);
                for (int i = index; i < _menuItems.Count; i++)
                    _menuItems[i].X = _menuItems[i].Width*i;
            }
            else
                throw new System.IndexOutOfRangeException();
        }

        #endregion

        #region IView 

        int IView.CenterX { get { return CenterX; } }

        int IView.CenterY { get { return CenterY; } }

        Panel IView.Parent { get { return Parent; } }

        object IView.Tag { get { return Tag; } set { Tag = value; } }

        bool IView.Contains(int x, int y)
        {
            return Contains(x, y);
        }

        #endregion
    }
}
