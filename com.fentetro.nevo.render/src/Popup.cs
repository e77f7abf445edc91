/*
 * Popup panel whose Close stores the result in DialogResult before raising Closed with the popup
 * itself, so handlers can read that result.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;

namespace com.fentetro.nevo.render
{
    public class Popup : Panel
    {
        public PopupResult DialogResult;
        public PopupDelegate Callback;

        /// <summary>
        /// Backs the read-only IsModal; only this class and derived types can set it.
        /// </summary>
        protected bool _isModal;

        public Popup(int width, int height) : base(width, height) { }

        public Drawable FocusOnClose { get; set; }

        public bool IsModal { get { return _isModal; } }

        public virtual void Close(PopupResult r)
        {
            DialogResult = r;
            if (Closed != null)
                Closed(this);
        }

        public event PopupDelegate Closed;
    }
}
