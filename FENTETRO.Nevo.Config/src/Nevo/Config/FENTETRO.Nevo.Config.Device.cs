/*
 * A remote-control device record that XmlSerializer reads and writes. Most setters set the
 * `_isUpdated` flag when a value changes and then call `NotifyOnUpdate`, which sends an Update
 * that `Notify` passes on to the device's associated rooms. Setting `CodeSet` also derives
 * `DeviceType`, and both feed `InitTemplate`, which picks a `TemplateType` from the first letter
 * of the code. When the template changes, the overrides are cleared and the pages are dropped. The
 * next read of `Pages` then reloads them from the template, and `MergeWithTemplate` puts back any
 * promoted override controls.
 */
using System.Linq;

namespace FENTETRO.Nevo.Config
{
	[System.Xml.Serialization.XmlRootAttribute("Device")]
	public class Device : NevoBase
	{
		public delegate void DevicePagesSortDelegate ();

		public delegate void PageDelegate (Configuration.ChangeType change, Page page);

		protected string _codeset;

		/// <summary>
		/// Controls promoted by `Promote`. `MergeWithTemplate` matches them to template controls by
		/// hash code, and they are cleared whenever `Template` changes.
		/// </summary>
		protected System.Collections.Generic.List<Control> _overrides;

		/// <summary>
		/// The working page list. When it is null or empty, the `Pages` getter reloads it from the
		/// template.
		/// </summary>
		protected System.Collections.Generic.List<Page> _pages;

		protected string _deviceType;

		protected string _icon = string.Empty;

		protected string _deviceTypeName;

		private string _UCEId = string.Empty;

		public static readonly string BUTTON_THEME_ID = "Black";

		public static readonly string REMOTE_SHAPE_ID = "Rectangular";

		public static readonly string REMOTE_THEME_ID = "Black";

		private string _buttonThemeId;

		private int _lastPage;

		/// <summary>
		/// Set only by the `UCEId` setter.
		/// </summary>
		private int _modeKey;

		private string _remoteShapeId;

		private string _remoteThemeId;

		private TemplateType _template;

		/// <summary>
		/// Rooms captured on `Dissasociating` and told of the removal on `DissasociatedComplete`;
		/// otherwise null.
		/// </summary>
		private Room[] _tmpRooms;

		public event FENTETRO.Nevo.Config.Device.PageDelegate PageChanged;

		public event FENTETRO.Nevo.Config.Device.DevicePagesSortDelegate PagesSorted;

		[System.Xml.Serialization.XmlElementAttribute("AutoOpenNavigationOnInput")]
		public bool AutoOpenNavigationOnInput    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("Brand")]
		public string Brand    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("ButtonThemeID")]
		public string ButtonThemeID {
			get {
				return _buttonThemeId;
			}
			set {
				// The flag stays raised until `NotifyOnUpdate` sends an Update while the device is
				// in a store. Assigning the same value leaves it as it was.
				_isUpdated = _isUpdated || _buttonThemeId != value;
				_buttonThemeId = value;
				NotifyOnUpdate ();
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("CodeSet")]
		public string CodeSet {
			get {
				return _codeset;
			}
			set {
				_isUpdated = _isUpdated || _codeset != value;
				_codeset = value;
				// For example, "T0051" gives "T", and null or "" gives "x". No `InitTemplate` case
				// matches "x", so the template becomes None.
				DeviceType = (!string.IsNullOrEmpty (_codeset) ? _codeset [0].ToString () : "x");
				// The `DeviceType` setter has already run `InitTemplate` and a notify. This second
				// call sees the same `CodeSet`, so it picks the same template.
				InitTemplate ();
				NotifyOnUpdate ();
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public int CodeSetAsInt {
			get {
				// Skips the leading letter and parses the rest. "T1234" gives 1234, while "T" or
				// "TX9" gives 0 because `TryParse` fails.
				if (_codeset == null || _codeset.Length < 1) {
					return 0;
				}
				int result;
				int.TryParse (_codeset.Substring (1), out result);
				return result;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("ControlStrategy")]
		public ControlStrategy ControlStrategy {
			get;
			set;
		}

		public Page DefaultPage {
			// Write-only: nothing is stored; the value is only passed to `PageChanged` as a
			// Selection.
			set {
				if (PageChanged != null) {
					PageChanged (Configuration.ChangeType.Selection, value);
				}
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("DeviceType")]
		public string DeviceType {
			get {
				return _deviceType;
			}
			set {
				_isUpdated = _isUpdated || _deviceType != value;
				_deviceType = value;
				InitTemplate ();
				NotifyOnUpdate ();
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("DeviceTypeName")]
		public string DeviceTypeName {
			get {
				return _deviceTypeName;
			}
			set {
				_isUpdated = _isUpdated || _deviceTypeName != value;
				_deviceTypeName = value;
				InitTemplate ();
				NotifyOnUpdate ();
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("Icon")]
		public string Icon {
			get {
				return _icon;
			}
			set {
				_isUpdated = _isUpdated || _icon != value;
				_icon = value;
				NotifyOnUpdate ();
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("IPAddress")]
		public string IPAddress    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("IPDeviceType")]
		public IPDeviceType IPDeviceType    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("IsGhostedDevice")]
		public bool IsGhostedDevice    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlIgnore]
		public bool IsUCEDevice {
			get {
				// True only when a `UCEId` was given and the mode key read from it is positive.
				return !string.IsNullOrEmpty (_UCEId) && ModeKey > 0;
			}
		}

		public override string Label {
			get {
				return base.Label;
			}
			set {
				_isUpdated = _isUpdated || base.Label != value;
				base.Label = value;
				NotifyOnUpdate ();
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("LastPage")]
		public int LastPage {
			get {
				return _lastPage;
			}
			set {
				// Unlike the other setters, this one neither raises `_isUpdated` nor notifies.
				_lastPage = value;
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public int ModeKey {
			get {
				return _modeKey;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("Model")]
		public string Model    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlArrayAttribute("Overrides")]
		public System.Collections.Generic.List<Control> Overrides {
			get {
				// Created on first read, so the getter never returns null.
				if (_overrides == null) {
					_overrides = new System.Collections.Generic.List<Control> ();
				}
				return _overrides;
			}
			set {
				_overrides = value;
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public Page[] Pages {
			get {
				// Reading `Pages` can trigger a template load. That load needs `Store` to be a
				// `Configuration` whenever a template is set.
				if (_pages == null || _pages.Count == 0) {
					LoadTemplates ();
				}
				if (_pages != null) {
					// Returns a copy sorted by `Order`, so changing the array does not change the
					// device's list.
					return (from page in _pages
					orderby page.Order
					select page).ToArray ();
				}
				return null;
			}
			set {
				if (value == null) {
					_pages = null;
					return;
				}
				// Copies the given pages and points every control's `ParentDevice` at this device.
				_pages = new System.Collections.Generic.List<Page> (value);
				foreach (Page page in _pages) {
					Control[] controls = page.Controls;
					for (int i = 0; i < controls.Length; i++) {
						Control control = controls [i];
						control.ParentDevice = this;
					}
				}
			}
		}

		[System.Xml.Serialization.XmlArrayAttribute("PowerInputList")]
		public System.Collections.Generic.List<PowerInputDescriptor> PowerInputList    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("RemoteShapeID")]
		public string RemoteShapeID {
			get {
				return _remoteShapeId;
			}
			set {
				_isUpdated = _isUpdated || _remoteShapeId != value;
				_remoteShapeId = value;
				NotifyOnUpdate ();
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("RemoteThemeID")]
		public string RemoteThemeID {
			get {
				return _remoteThemeId;
			}
			set {
				_isUpdated = _isUpdated || _remoteThemeId != value;
				_remoteThemeId = value;
				NotifyOnUpdate ();
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("Template")]
		public TemplateType Template {
			get {
				return _template;
			}
			set {
				// Overrides belong to the old template's controls, so they are discarded on any
				// real change.
				if (_template != value) {
					Overrides.Clear ();
					_template = value;
				}
			}
		}

		[System.Xml.Serialization.XmlArrayAttribute("Pages")]
		public System.Collections.Generic.List<Page> TemplatePages {
			get {
				// This is the serialized "Pages" array. During a Lightweight save it returns null,
				// so the pages are left out of the output.
				if (base.SaveTypeInProgress == FENTETRO.Nevo.ObjectStore.SaveType.Lightweight) {
					return null;
				}
				return _pages;
			}
			set {
				_pages = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("TuningBehavior")]
		public TuningBehavior TuningBehavior    {
			get;
			set;
		}

		[System.Xml.Serialization.XmlElementAttribute("UCEId")]
		public string UCEId {
			get {
				return _UCEId;
			}
			set {
				_UCEId = value;
				// A non-empty id drives the codeset, mode key and type. The device is also made
				// non-editable.
				if (!string.IsNullOrEmpty (value)) {
					CodeSet = UCEConstants.GetCodeset (value);
					_modeKey = UCEConstants.GetActivityModeKey (value);
					_isEditable = false;
					// Set after `CodeSet` so that "O" replaces the letter derived from the
					// codeset; `InitTemplate` still picks from the codeset's first letter first.
					DeviceType = "O";
					DeviceTypeName = "UCE Activity";
				}
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("UCESource")]
		public string UCESource    {
			get;
			set;
		}

		public Device (Room room, User user)
		{
			// `Init` runs before any association, so the default themes go through the tracking
			// setters first.
			Init ();
			Associate (room, user);
		}

		public Device ()
		{
			Init ();
		}

		private int FindControl (Control control)
		{
			if (_pages == null) {
				return -1;
			}
			// Fast path: it trusts the control's own `Page` index when that page really holds the
			// control. Otherwise it scans every page by reference and returns the page index, or
			// -1.
			if (control.Page >= 0 && control.Page < _pages.Count && _pages [control.Page].Controls.Contains (control)) {
				return control.Page;
			}
			for (int i = 0; i < _pages.Count (); i++) {
				Control[] controls = _pages [i].Controls;
				for (int j = 0; j < controls.Length; j++) {
					Control control2 = controls [j];
					if (control2 == control) {
						return i;
					}
				}
			}
			return -1;
		}

		private Blaster[] GetBlasters ()
		{
			// Distinct, so a blaster reached through several associations appears once.
			return base.Associated ().OfType<Blaster> ().Distinct ().ToArray ();
		}

		private TemplateType GetHomeAutoTemplate ()
		{
			TemplateType result = TemplateType.GenericHomeControl;
			if (!string.IsNullOrEmpty (_deviceTypeName)) {
				// The first match wins. For example, "Ceiling Fan" gives HVAC, and "Lighting Fan"
				// also gives HVAC because FAN is tested first. A name matching nothing keeps
				// GenericHomeControl.
				if (_deviceTypeName.ToUpper ().Contains ("FAN") || _deviceTypeName.ToUpper ().Contains ("HVAC")) {
					result = TemplateType.HVAC;
				} else if (_deviceTypeName.ToUpper ().Contains ("LIGHTING")) {
					result = TemplateType.Lighting;
				} else if (_deviceTypeName.ToUpper ().Contains ("DRAPE") || _deviceTypeName.ToUpper ().Contains ("BLIND")) {
					result = TemplateType.Drapes;
				} else if (_deviceTypeName.ToUpper ().Contains ("HOMECONTROL") || _deviceTypeName.ToUpper ().Contains ("GENERIC")) {
					result = TemplateType.GenericHomeControl;
				}
			}
			return result;
		}

		private void InitTemplate ()
		{
			// The codeset's first letter takes priority, and `DeviceType` is used only when the
			// codeset is empty. If both are empty, the template is None.
			string text = (!string.IsNullOrEmpty (CodeSet)) ? CodeSet [0].ToString () : ((!string.IsNullOrEmpty (DeviceType)) ? DeviceType [0].ToString () : string.Empty);
			TemplateType templateType = TemplateType.None;
			if (!string.IsNullOrEmpty (text)) {
				string text2 = text.ToUpper ();
				switch (text2) {
				case "T":
					templateType = TemplateType.TV;
					break;
				case "C":
				case "N":
					// The brand compare ignores case. For example, code "C0123" with brand "tivo"
					// gives TiVO, and any other brand gives Cable.
					templateType = ((string.Compare (Brand, "TiVO", true) != 0) ? TemplateType.Cable : TemplateType.TiVO);
					break;
				case "S":
					templateType = ((string.Compare (Brand, "DirecTV", true) != 0) ? TemplateType.Satellite : TemplateType.DirecTV);
					break;
				case "Y":
					templateType = TemplateType.DVD;
					break;
				case "V":
					templateType = ((string.Compare (Brand, "TiVO", true) != 0) ? TemplateType.DVR : TemplateType.TiVO);
					break;
				case "A":
					templateType = TemplateType.AMP;
					break;
				case "R":
					templateType = TemplateType.Receiver;
					break;
				case "M":
					templateType = TemplateType.Misc_Audio;
					break;
				case "D":
					templateType = TemplateType.CD;
					break;
				case "H":
					templateType = GetHomeAutoTemplate ();
					break;
				case "O":
					templateType = TemplateType.HomeActivities;
					break;
				}
			}
			// Only a real change resets the template. The `Template` setter clears the overrides,
			// and nulling `Pages` forces the next read to reload.
			if (templateType != _template) {
				Template = templateType;
				Pages = null;
			}
		}

		private void LoadTemplates ()
		{
			// A nonzero template loads its pages for the configuration's region. If the loader
			// returns null, `_pages` is left unchanged.
			if (Template != 0) {
				System.Collections.Generic.List<Page> list = Templates.LoadDeviceTemplatePages (Template, ((Configuration)base.Store).Region);
				if (list != null) {
					MergeWithTemplate (list);
				}
			} else {
				_pages = new System.Collections.Generic.List<Page> ();
			}
		}

		private void NumberControls ()
		{
			for (int i = 0; i < _pages.Count (); i++) {
				Control[] controls = _pages [i].Controls;
				for (int j = 0; j < controls.Length; j++) {
					Control control = controls [j];
					control.Page = i;
				}
			}
		}

		private void Page5 ()
		{
			// Appends the generated pages after the existing ones. They are numbered from 2, so
			// three pages get 2, 3 and 4 as both `Order` and `PageNumber`. `_pages` must already
			// be non-null.
			Page[] array = Layout.LayoutUnpickedOutrons (this);
			if (array == null) {
				return;
			}
			int num = 2;
			Page[] array2 = array;
			for (int i = 0; i < array2.Length; i++) {
				Page page = array2 [i];
				page.Order = num;
				page.PageNumber = num;
				page.SetParents (this);
				num++;
			}
			_pages.AddRange (array);
		}

		protected virtual void Init ()
		{
			ButtonThemeID = BUTTON_THEME_ID;
			RemoteThemeID = REMOTE_THEME_ID;
			RemoteShapeID = REMOTE_SHAPE_ID;
		}

		public bool Associate (Room room, User user)
		{
			// Links the room and device on their own first, then links room, user and device
			// together.
			Associate (room);
			return Associate (new FENTETRO.Nevo.ObjectStore.IStorable[] {
				room,
				user,
				this
			});
		}

		public bool Associate (Room room)
		{
			return Associate (new FENTETRO.Nevo.ObjectStore.IStorable[] {
				room,
				this
			});
		}

		public bool Associate (Blaster blaster)
		{
			return Associate (new FENTETRO.Nevo.ObjectStore.IStorable[] {
				blaster,
				this
			});
		}

		public void FireDevicePagesSorted ()
		{
			if (PagesSorted != null) {
				PagesSorted ();
			}
		}

		public void FireUpdate ()
		{
			_isUpdated = true;
			NotifyOnUpdate ();
		}

		public Blaster GetBlaster ()
		{
			Blaster[] blasters = GetBlasters ();
			if (blasters == null || blasters.Length == 0) {
				return null;
			}
			// The first distinct associated blaster, or null when there is none.
			return blasters [0];
		}

		public Room[] GetRooms ()
		{
			return base.Associated ().OfType<Room> ().Distinct ().ToArray ();
		}

		public User[] GetUsers ()
		{
			return base.Associated ().OfType<User> ().Distinct ().ToArray ();
		}

		public void MergeWithTemplate (System.Collections.Generic.List<Page> pages)
		{
			if (pages == null) {
				throw new System.ArgumentNullException ();
			}
			// The given list is adopted, not copied.
			_pages = pages;
			// Override hash codes are collected once. A template control whose hash is in this
			// list is replaced by the first override with the same hash.
			System.Collections.Generic.List<int> hashList = new System.Collections.Generic.List<int> ();
			if (Overrides != null) {
				Control[] array = Overrides.ToArray ();
				for (int i = 0; i < array.Length; i++) {
					Control control = array [i];
					hashList.Add (control.GetHashCode ());
				}
			}
			for (int j = 0; j < _pages.Count; j++) {
				for (int k = 0; k < _pages [j].Controls.Length; k++) {
					_pages [j].Controls [k].Page = j;
					if (hashList.Contains (_pages [j].Controls [k].GetHashCode ())) {
						Control control2 = Overrides.Where ((Control s) => s.GetHashCode () == _pages [j].Controls [k].GetHashCode ()).FirstOrDefault<Control> ();
						_pages [j].ReplaceControl (k, control2);
					}
					// Every control, replaced or not, gets this device as parent, its page index,
					// and Normal mode.
					_pages [j].Controls [k].ParentDevice = this;
					_pages [j].Controls [k].Page = j;
					_pages [j].Controls [k].Mode = ControlMode.Normal;
				}
			}
		}

		public Page NewPage ()
		{
			Page page = new Page ();
			// Reading `Pages` may load the template, which gives `_pages` a list for the `Add`.
			// For example, page numbers 0, 1 and 4 give 5. An empty device gives 0. `Order` is
			// left at its default.
			int pageNumber = (Pages.Length != 0) ? (Pages.Max ((Page s) => s.PageNumber) + 1) : 0;
			page.PageNumber = pageNumber;
			_pages.Add (page);
			return page;
		}

		public override bool Notify (FENTETRO.Nevo.ObjectStore.NotifyParams p)
		{
			// While events are suppressed, the event is not acted on, but the call still reports
			// true.
			if (SuppressEvents) {
				return true;
			}
			switch (p.Event) {
			case FENTETRO.Nevo.ObjectStore.NotifyEvent.Dissasociating:
				// Keeps the first capture if `Dissasociating` arrives more than once before
				// completion.
				if (_tmpRooms == null) {
					_tmpRooms = GetRooms ();
				}
				break;
			case FENTETRO.Nevo.ObjectStore.NotifyEvent.Associated:
			{
				// Rooms are told only of the association made by `Associate(room, user)`, with
				// exactly a room, a user and a device.
				if (!base.AssociateTypesAreExactly (new System.Type[] {
						typeof(Room),
						typeof(User),
						typeof(Device)
					}, p)) {
					break;
				}
				Room[] rooms = GetRooms ();
				Room[] array = rooms;
				for (int i = 0; i < array.Length; i++) {
					Room room = array [i];
					room.Notify (new FENTETRO.Nevo.ObjectStore.NotifyParams {
						Event = p.Event,
						From = this
					});
				}
				break;
			}
			case FENTETRO.Nevo.ObjectStore.NotifyEvent.DissasociatedComplete:
				if (_tmpRooms != null) {
					Room[] array2 = _tmpRooms;
					for (int j = 0; j < array2.Length; j++) {
						Room room2 = array2 [j];
						// The room's collection lost this device: the room reports it as removed.
						room2.Notify (new FENTETRO.Nevo.ObjectStore.NotifyParams {
							Event = FENTETRO.Nevo.ObjectStore.NotifyEvent.COLLECTION_ITEM_DELETE,
							From = this
						});
					}
				}
				_tmpRooms = null;
				// Runs on every completed disassociation, even when no rooms were captured.
				MasterControl.Instance.ScrubBlasterBinaries ();
				break;
			case FENTETRO.Nevo.ObjectStore.NotifyEvent.Update:
			{
				Room[] rooms2 = GetRooms ();
				if (rooms2 != null) {
					Room[] array3 = rooms2;
					for (int k = 0; k < array3.Length; k++) {
						Room room3 = array3 [k];
						room3.Notify (new FENTETRO.Nevo.ObjectStore.NotifyParams {
							Event = p.Event,
							From = this
						});
					}
				}
				break;
			}
			}
			return true;
		}

		public void Promote (Control control)
		{
			// A control already promoted is ignored, so promoting twice does not add a duplicate.
			if (control.HasOverrides) {
				return;
			}
			// Only controls on this device's pages can be promoted. Any other control throws
			// `InvalidOperationException`.
			if (FindControl (control) == -1) {
				throw new System.InvalidOperationException ("Control not in page store");
			}
			if (Overrides == null) {
				Overrides = new System.Collections.Generic.List<Control> ();
			}
			Overrides.Add (control);
			control.HasOverrides = true;
		}
	}
}
