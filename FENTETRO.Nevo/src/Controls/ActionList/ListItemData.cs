using System;

namespace FENTETRO.Nevo.Controls.ActionList
{
    /// <summary>
    /// Encapsulation of item data
    /// </summary>
    internal class ListItemData
    {
        #region Members
        public ListItemAction Action { get; set; }
        public bool Enabled { get; set; }
        public bool HasSubmenu { get; set; }
        public int Height { get; set; }
        public object Icon { get; set; }
        public object IconDown { get; set; }

        /// <summary>
        /// States is item = current item in list
        /// </summary>
        public bool IsCurrent { get; set; }
        /// <summary>
        /// When set, no separator is drawn below the item.
        /// </summary>
        public bool IsLast { get; set; }
        public object Tag { get; set; }
        public string Text { get; set; }
        public NevoTheme Theme { get; set; }
        public int Width { get; set; }
        #endregion
    }
}
