using System;
using System.Xml.Serialization;
using System.Linq;
using FENTETRO.Nevo.Config.HomeControl;

namespace FENTETRO.Nevo.Config
{
	public abstract class Control : NevoBase
	{
		#region Members

		/// <summary>
		/// CId constant
		/// </summary>
		/// <remarks>Do not change else duplicates will be created.</remarks>
		private string _CId = null;

		/// <summary>
		/// Defines whether this display is the 'this' display
		/// </summary>
		private ShowMode _showMode;

		/// <summary>
		/// Default icon filename.
		/// </summary>
		private static readonly string _icon_default = string.Empty;

		/// <summary>
		/// Member variable for icon name.
		/// </summary>
		protected string _icon = _icon_default;

		/// <summary>
		/// Default control type.
		/// </summary>
		private static readonly ControlType _ControlType_default = ControlType.None;

		/// <summary>
		/// Member variable for control type.
		/// </summary>
		private ControlType _ControlType = _ControlType_default;

		/// <summary>
		/// Default events list.
		/// </summary>
		private static readonly EventList<Event> _Events_Default = null;

		/// <summary>
		/// Member variable for events list.
		/// </summary>
		private EventList<Event> _Events = _Events_Default;

		/// <summary>
		/// Default page number.
		/// </summary>
		private static readonly int _Page_default = -1;

		/// <summary>
		/// Member variable for page index.
		/// </summary>
		private int _Page = _Page_default;

		/// <summary>
		/// Default width.
		/// </summary>
		private static readonly int _Width_default = 0;

		/// <summary>
		/// Member variable for width.
		/// </summary>
		private int _Width = _Width_default;

		/// <summary>
		/// Default X coordinate.
		/// </summary>
		private static readonly int _X_default = 0;

		/// <summary>
		/// Member variable for X coordinate.
		/// </summary>
		private int _X = _X_default;

		/// <summary>
		/// Default Y coordinate.
		/// </summary>
		private static readonly int _Y_default = 0;

		/// <summary>
		/// Member variable for Y coordinate.
		/// </summary>
		private int _Y = _Y_default;

		/// <summary>
		/// Default edit restrictions.
		/// </summary>
		private static readonly EditRestriction _editRestrictions_default = EditRestriction.None;

		/// <summary>
		/// Member variable for edit restrictions.
		/// </summary>
		private EditRestriction _editRestrictions = _editRestrictions_default;

		/// <summary>
		/// Default height.
		/// </summary>
		private static readonly int _Height_default = 0;

		/// <summary>
		/// Member variable for height.
		/// </summary>
		private int _Height = _Height_default;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public Control()
			: base()
		{
			// Every control starts with its own event list bound to itself, so Events is non-null
			// unless set to null or moved away by Merge.
			this._Events = new EventList<Event> ( this ) ;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Read/Write CId of the control.
		/// </summary>
		/// <remarks>CId cannot be changed after it is set.</remarks>
		/// <exception cref="InvalidOperationException">Attempt to change write-once property.</exception>
		[XmlElement ( "CId" ) ] 
		public string CId
		{
			get
			{
				return ( this._CId ) ;
			}
			set
			{
				// Write-once: the first non-null assignment sticks; assigning null while still
				// unset leaves it open, and any later assignment throws.
				if ( this._CId == null )
				{
					this._CId = value ;
				}
				else
				{
					throw ( new InvalidOperationException ( "CId Property should not be altered" ) );
				}
			}
		}

		///<summary>
		/// Read/Write control type.
		///</summary>
		[XmlElement("ControlType")]
		public ControlType ControlType
		{
			get { return _ControlType; }
			set
			{
				// Setters promote only on a real change, so assigning the same value adds no
				// override.
				if (_ControlType != value)
				{
					_ControlType = value;
					Promote();
				}
			}
		}
		/// <summary>
		/// Read/Write Edit Restrictions
		/// </summary>
		[XmlElement ( "EditRestriction")]
		public EditRestriction EditRestriction
		{
			get
			{
				return _editRestrictions;
			}
			set 
			{ 
				_editRestrictions = value;
            }
        
		}

		/// <summary>
		/// Read/Write control events.
		/// </summary>
		[XmlArray("Events")]
		public EventList<Event> Events
		{
			get { return _Events; }
			set
			{
				if (_Events != value)
				{
					_Events = value;
					Promote();
				}
			}
		}

		/// <summary>
		/// Read/Write control key Group.
		/// </summary>
		public KeyGroup Group { get; set; }

		/// <summary>
		/// Read/Write height value.
		/// </summary>
		[XmlElement("Height")]
		public int Height
		{
			get { return _Height; }
			set
			{
				if (_Height != value)
				{
					_Height = value;
					Promote();
				}
			}
		}

		/// <summary>
		/// Read/Write icon file name.
		/// </summary>
		[XmlElement("Icon")]
		public string Icon
		{
			get { return _icon; }
			set
			{
				// _isUpdated is sticky: once true, every later set writes and notifies even when
				// the value is unchanged, until something outside this setter clears it.
				_isUpdated = _isUpdated || ( this._icon != value ) ;
				if ( this._isUpdated )
				{
					this._icon = value;
					this.Promote();
					this.NotifyOnUpdate () ;
				}
			}
		}

		/// <summary>
		/// Returns true if control type is
		/// one of the multi function controls
		/// </summary>
		[XmlIgnore]
		public bool IsMultyFunction
		{
			get
			{
				// Only these four types count as multi-function; every other ControlType, None
				// included, returns false.
				return
					this.ControlType == ControlType.Slider ||
					this.ControlType == ControlType.Navigation ||
					this.ControlType == ControlType.Rocker ||
					this.ControlType == ControlType.SmallRocker;
			}
		}
		/// <summary>
		/// Read/Write label string.
		/// </summary>
		/// <remarks>this property is overridden from base class
		/// because it is necessary to notify the parent device
		/// of the change so that it can place this control
		/// in overrides collection if needed.</remarks>
		[XmlElement("Label")]
		public override string Label
		{
			get
			{
				return base.Label;
			}
			set
			{
				// Same sticky rule as Icon; the comparison uses the current Label before
				// base.Label is replaced.
				this._isUpdated = this._isUpdated || ( this.Label != value );

				if ( this._isUpdated )
				{
					base.Label = value;
					this.Promote();
					this.NotifyOnUpdate () ;
				}
			}
		}
		/// <summary>
		/// Read/Write control mode
		/// </summary>
		/// <remarks>Do not serialize!</remarks>
		[XmlIgnore]
		public ControlMode Mode { get; set; }

		/// <summary>
		/// Read/Write page index.
		/// </summary>
		[XmlElement("Page")]
		public int Page
		{
			get { return _Page; }
			set
			{
				if (_Page != value)
				{
					_Page = value;
					Promote();
				}
			}
		}
		/// <summary>
		/// Read/Write parent device.
		/// </summary>
		/// <remarks>Do not serialize!</remarks>
		[XmlIgnore]
		public Device ParentDevice { get; set; }

		/// <summary>
		/// Read/Write, defines whether the control is to be shown permanently or not.
		///otherwise shotcut will be displayed.
		/// </summary>
		///
		[XmlElement("ShowMode")]
		public ShowMode ShowMode
		{
			get { return _showMode; }
			set
			{
				if (_showMode != value)
				{
					_showMode = value;
					Promote();
				}
			}
		}
		/// <summary>
		/// Read/Write width value.
		/// </summary>
		[XmlElement("Width")]
		public int Width
		{
			get { return _Width; }
			set
			{
				if (_Width != value)
				{
					_Width = value;
					Promote();
				}
			}
		}

		/// <summary>
		/// Read/Write X coordinate.
		/// </summary>
		[XmlElement("X")]
		public int X
		{
			get { return _X; }
			set
			{
				if (_X != value)
				{
					_X = value;
					Promote();
				}
			}
		}

		/// <summary>
		/// Read/Write Y coordinate.
		/// </summary>
		[XmlElement("Y")]
		public int Y
		{
			get { return _Y; }
			set
			{
				if (_Y != value)
				{
					_Y = value;
					Promote();
				}
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Changes reach the parent device only at runtime, only for controls without overrides,
		/// and only once ParentDevice is set; in ConfigTool mode nothing is promoted.
		/// </summary>
		internal void Promote()
		{
			// notify the parent device that the control has changed			
			if ( Mode == ControlMode.ConfigTool || this.HasOverrides || this.ParentDevice == null )
				return;
			ParentDevice.Promote(this);
		}
		/// <summary>
		/// Custom hash code method.
		/// </summary>
		/// <returns>Hash code of the page index combined with the CId.</returns>
        public override int GetHashCode()
        {
            // Page and CId are concatenated without a separator, so page 1 with CId "23" hashes
            // the same as page 12 with CId "3".
            string str = this.Page.ToString() + this.CId;
            return str.GetHashCode();
        }

        /// <summary>
        /// Returns the Pick of the first event with the anchor in list order, or null when there
        /// are no events or no match.
        /// </summary>
        public string GetOutronForAnchor(Anchor anchor)
        {
            // Sanity check
            if (Events == null)
                return null ;

            // Get all events with the requested anchor
            Event [] events = Events.Where(s => s.Anchor == anchor).ToArray();

            // Return first event with the appropriate anchor
            // (or null if events could not be found)
            return events == null || events.Length == 0 ? null : events[0].Pick;
        }

		/// <summary>
		/// Merge all non-default items from c into this object.
		/// </summary>
		/// <param name="c">Control to merge in</param>
		/// <remarks>Needed for protocol compliance before sending.</remarks>
		public void Merge(Control c)
		{
			// Only values that differ from the field defaults are copied, so a value set back to
			// its default (X = 0, Page = -1, empty icon) in c never overwrites this control.
			if (c.Icon != _icon_default)
				this._icon = c.Icon;

			// Fields are written directly here, so merging does not call Promote or
			// NotifyOnUpdate.
			if (c.ControlType != _ControlType_default)
				this._ControlType = c.ControlType;

			if (c.Events != _Events_Default)
			{
				// Events are moved, not shared: c loses its list so the same EventList is never
				// owned by two controls.
				this.Events = c.Events;
				c.Events = null;
			}

			if (c.Page != _Page_default)
				this._Page = c.Page;

			if (c.Width != _Width_default)
				this._Width = c.Width;

			if (c.Height != _Height_default)
				this._Height = c.Height;

			if (c.X != _X_default)
				this._X = c.X;

			if (c.Y != _Y_default)
				this._Y = c.Y;

			if ( c.EditRestriction != _editRestrictions_default)
				this._editRestrictions = c.EditRestriction;


		}

		/// <summary>
		/// Sets the parent control of all child controls to self.
		/// </summary>
		public void SetParents()
		{
			// Throws if Events was set to null, for example after this control was passed to
			// another control's Merge.
			foreach (Event evt in this.Events)
			{
				evt.Parent = this;
			}
		}

        
		#endregion
	}
}
