/*
 * A page of controls for a device. The controls are serialized through `Buttons` and exposed as a
 * copied array through `Controls`. The mutating methods act directly on the internal list.
 */
using System.Linq;

namespace FENTETRO.Nevo.Config
{
	[System.Xml.Serialization.XmlRootAttribute("Page")]
	public class Page : NevoBase
	{
		public delegate void ControlDelegate (Configuration.ChangeType change, Control control);

		private System.Collections.Generic.List<Control> _controls = new System.Collections.Generic.List<Control> ();

		[System.Xml.Serialization.XmlArrayAttribute("Buttons")]
		public Button[] Buttons {
			get {
				if (base.Store == null) {
					return _controls.OfType<Button> ().ToArray ();
				}
				// Buttons are left out only during a Lightweight save of an object that has a
				// store; without a store they are always returned.
				if (base.SaveTypeInProgress != FENTETRO.Nevo.ObjectStore.SaveType.Lightweight) {
					return _controls.OfType<Button> ().ToArray ();
				}
				return null;
			}
			set {
				if (_controls == null) {
					// Deserialization appends to the existing list rather than replacing it. Each
					// button then gets this page's store.
					_controls = new System.Collections.Generic.List<Control> (value);
				} else {
					_controls.AddRange (value);
				}
				Button[] array = value;
				for (int i = 0; i < array.Length; i++) {
					Button button = array [i];
					button.Store = base.Store;
				}
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public Control[] Controls {
			get {
				// A copy, so edits to the array do not reach the page; use `AddControl`,
				// `RemoveControl` or `ReplaceControl` instead.
				return _controls.ToArray ();
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("Layout")]
		public PageTemplateType Layout    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("PageNumber")]
		public int PageNumber    {
			get;
			set;
		}

		public void AddControl (Control control)
		{
			_controls.Add (control);
		}

		public Control FindControlByCId (string cid)
		{
			foreach (Control current in _controls) {
				// A case-insensitive invariant match returns the first control found, or null.
				if (string.Compare (current.CId, cid, System.StringComparison.InvariantCultureIgnoreCase) == 0) {
					return current;
				}
			}
			return null;
		}

		public bool RemoveControl (Control control)
		{
			return _controls.Remove (control);
		}

		public void ReplaceControl (int index, Control control)
		{
			// The index must be within the list, or the `List` indexer throws
			// `ArgumentOutOfRangeException`.
			_controls [index] = control;
		}

		public void SetParents (Device device)
		{
			Control[] controls = Controls;
			for (int i = 0; i < controls.Length; i++) {
				Control control = controls [i];
				control.ParentDevice = device;
			}
		}
	}
}
