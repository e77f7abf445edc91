using System.Collections;
using System.Collections.Generic;

namespace com.fentetro.nevo.render
{
    /// <summary>
    /// The default list of controls on a panel: the controls in drawing order.
    /// </summary>
    public class DrawableList : IDrawableList
    {
        private readonly List<Drawable> _items = new List<Drawable>();

        /// <summary>
        /// All controls on the panel
        /// </summary>
        public IEnumerable<Drawable> All
        {
            get { return _items; }
        }

        /// <summary>
        /// The number of controls
        /// </summary>
        public int Count
        {
            get { return _items.Count; }
        }

        /// <summary>
        /// Specific control on the panel
        /// </summary>
        /// <param name="index">Index of the control</param>
        public Drawable this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        /// <summary>
        /// Adds a control at the end, so it is drawn above the others.
        /// </summary>
        /// <param name="drawable">The control</param>
        /// <returns>The index of the control</returns>
        public int Add(Drawable drawable)
        {
            _items.Add(drawable);
            return _items.Count - 1;
        }

        /// <summary>
        /// Clears the controls
        /// </summary>
        public void Clear()
        {
            _items.Clear();
        }

        /// <summary>
        /// Finds a control
        /// </summary>
        /// <param name="drawable">The control to find</param>
        /// <returns>Its index, or -1 when it is not in the list (or is null)</returns>
        public int Find(Drawable drawable)
        {
            return drawable == null ? -1 : _items.IndexOf(drawable);
        }

        /// <summary>
        /// Inserts a control before the control at index
        /// </summary>
        /// <param name="index">The index of the control</param>
        /// <param name="drawable">The control to insert</param>
        public void Insert(int index, Drawable drawable)
        {
            _items.Insert(index, drawable);
        }

        /// <summary>
        /// Removes the control at the specified index.
        /// </summary>
        /// <param name="index">The index of the control to remove</param>
        /// <returns>The control removed, or null for an index out of range</returns>
        public Drawable Remove(int index)
        {
            if (index < 0 || index >= _items.Count)
                return null;
            var d = _items[index];
            _items.RemoveAt(index);
            return d;
        }

        /// <summary>
        /// Removes the specified control
        /// </summary>
        /// <param name="d">The control to remove</param>
        /// <returns>The control removed, or null when it was not in the list</returns>
        public Drawable Remove(Drawable d)
        {
            return Remove(Find(d));
        }

        public IEnumerator<Drawable> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
