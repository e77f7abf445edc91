using System.Collections.Generic;
using Config;

namespace FENTETRO.Nevo.Config.HomeControl
{
    /// <summary>
    /// Adding through this class sets each event's parent control.
    /// </summary>
    public class EventList<T> : List<T> where T : Event
    {
        protected Control _parent;

        public EventList(Control parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Hides List.Add without overriding it, so adds made through a List&lt;T&gt; reference
        /// skip the parent assignment.
        /// </summary>
        public void Add(T newItem)
        {
            newItem.Parent = _parent;
            base.Add(newItem);
        }

        // If we remove the last thing, we might need to regress
        // auto-assigned icons
        public new void Clear()
        {
            base.Clear();
            // The parent is promoted after clearing, so an empty list can change the control's
            // derived state.
            _parent.Promote();
        }
    }
}
