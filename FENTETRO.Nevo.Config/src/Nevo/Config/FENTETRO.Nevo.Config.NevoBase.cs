/*
 * Base for the config objects. It holds the shared serialized attributes, an editable flag, and
 * the `_isUpdated` flag that subclasses raise in their setters. `NotifyOnUpdate` turns that flag
 * into one Update notification.
 */
namespace FENTETRO.Nevo.Config
{
	public class NevoBase : FENTETRO.Nevo.ObjectStore.StorableBase
	{
		internal bool _isEditable = true;

		internal bool _isUpdated;

		[System.Xml.Serialization.XmlElementAttribute("HasOverrides")]
		public bool HasOverrides    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("Editable")]
		public bool IsEditable {
			get {
				return _isEditable;
			}
			set {
				_isEditable = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("Label")]
		public virtual string Label    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("Name")]
		public string Name    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("Order")]
		public int Order    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlIgnore]
		public bool SuppressEvents    {
			get;
			set;
		}

		/// <summary>
		/// Copies the shared attributes, including registration number and store, onto another
		/// object. A null target is skipped.
		/// </summary>
		protected void CloneAttributes (NevoBase target)
		{
			if (target != null) {
				target.Name = Name;
				target.SuppressEvents = SuppressEvents;
				target.Order = Order;
				target.Label = Label;
				target.IsEditable = IsEditable;
				target.HasOverrides = HasOverrides;
				target.RegistrationNumber = base.RegistrationNumber;
				target.Store = base.Store;
			}
		}

		protected virtual void NotifyOnUpdate ()
		{
			// The flag is cleared only after a notification is sent. An object outside a store
			// keeps the flag, so its first setter call after joining a store reports the update.
			if (_isUpdated && base.InStore ()) {
				Notify (new FENTETRO.Nevo.ObjectStore.NotifyParams {
					Event = FENTETRO.Nevo.ObjectStore.NotifyEvent.Update,
					From = this
				});
				_isUpdated = false;
			}
		}
	}
}
