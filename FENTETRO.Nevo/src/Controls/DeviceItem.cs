/*
 * Builds a tile for one configured device: an icon, a hidden alternate icon shown when selected,
 * and a label toggle beneath that does not take input. The constructors record the unscaled panel
 * and icon sizes so Scale can resize from them. Selected swaps which icon is visible and presses
 * the label. UpdateState derives visibility and enablement from the device's code set, type and
 * label. A second constructor builds a placeholder tile with no device and a localized new-device
 * caption.
 */
using System;
using System.Drawing;
using System.Linq;
using FENTETRO.Nevo.Config;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Interfaces;

namespace FENTETRO.Nevo.Controls
{
	public class DeviceItem : Panel, IOrderable<Device>
	{
		public const int LabelHeight = 30;
		public const int LabelWidth = 160;
		protected Image _image;
		protected Image _imageSelected;
		protected Toggle _label;
        protected Size _originalImageSize = Size.Empty;
        protected Size _originalSize = Size.Empty;
        public Device Device;


		public DeviceItem (NevoTheme nevoTheme , Device device)
			: base(nevoTheme.GetWidth (NevoTheme.Elements.DeviceItem), nevoTheme.GetHeight (NevoTheme.Elements.DeviceItem))
		{
			Device = device;

			// With no Icon set, the first image resource the theme lists for the device type is
			// used; otherwise Icon must name an Icons member (case ignored) or Enum.Parse throws.
			NevoTheme.Icons id = String.IsNullOrEmpty (device.Icon)
				? nevoTheme.GetDeviceImageResource (device.DeviceType).First ()
				: (NevoTheme.Icons)Enum.Parse (typeof(NevoTheme.Icons), device.Icon, ignoreCase:true);

			_image = new Image (nevoTheme[id]);
			// The selected variant is taken as the enum value right after the normal icon, so each
			// icon must be followed directly by its selected form in the enumeration.
			_imageSelected = new Image (nevoTheme[(id + 1)]);

			if (device.IsUCEDevice) {
                // find icon for special devices
                NevoTheme.Setup setupId = nevoTheme.GetUCEActivityIcon(device);
                _image = new Image(nevoTheme[setupId]);
                _imageSelected = new Image(nevoTheme[(setupId + 1)]);
			}

			_imageSelected.Visible = false;

			Text text = new Text (nevoTheme.GetFontFor (NevoTheme.Elements.DeviceItem), this.Device.Label);
			text.Truncate = true;
			// Text is truncated to 10 px less than the label background so it stays inside the
			// plate.
			text.Width = nevoTheme[NevoTheme.ImageResource.devicelabel].Width - 10;

			_label = new Toggle (null,
			                     new Image (nevoTheme[NevoTheme.ImageResource.devicelabel]),
			                     null,
			                     text);
			_label.HorizontalAlignment = Alignment.Center;
			_label.CanHandleEvents = false;

			// Unscaled sizes are kept so repeated Scale calls work from the originals rather than
			// compounding.
			_originalSize.Width = this.Width;
			_originalSize.Height = this.Height;
			_originalImageSize.Width = _image.Width;
			_originalImageSize.Height = _image.Height;

			// Both icons share the same horizontally centred spot at the top; the label sits
			// directly below the icon, also centred.
			Add (x:(this.Width - _image.Width) / 2, y:0, d:_image);
			Add (x:(this.Width - _image.Width) / 2, y:0, d:_imageSelected);

			Add (x:(this.Width - _label.Width) / 2, 
			     y:_image.Height, 
			     d:_label);

			UpdateState();
		}

		/// <summary>
		/// Placeholder tile: Device stays null, so DeviceType and UpdateState, which read Device,
		/// are not usable on it.
		/// </summary>
		public DeviceItem (NevoTheme nevoTheme) : base(nevoTheme.GetWidth (NevoTheme.Elements.DeviceItem), nevoTheme.GetHeight (NevoTheme.Elements.DeviceItem))
		{
			Device = null;
			_image = new Image (nevoTheme[NevoTheme.Setup.emptydevice]);
			_imageSelected = new Image (nevoTheme[NevoTheme.Setup.emptydevice]);
			// Both states use the same empty-device image; the selected one is tinted light gray
			// to mark selection.
			_imageSelected.Tint = Color.LightGray;
			_imageSelected.Visible = false;

			Text text = new Text (nevoTheme.GetFontFor (NevoTheme.Elements.DeviceItem), NevoResourceManager.GetString ("AddDevice_NewDeviceLabel"));
			text.Truncate = true;
			text.Width = nevoTheme[NevoTheme.ImageResource.devicelabel].Width - 10;

			_label = new Toggle (null,
			                     new Image (nevoTheme[NevoTheme.ImageResource.devicelabel]),
			                     null,
			                     text);
			_label.HorizontalAlignment = Alignment.Center;
			_label.CanHandleEvents = false;

			_originalSize.Width = this.Width;
			_originalSize.Height = this.Height;
			_originalImageSize.Width = _image.Width;
			_originalImageSize.Height = _image.Height;

			Add (x:(this.Width - _image.Width) / 2, y:0, d:_image);
			Add (x:(this.Width - _image.Width) / 2, y:0, d:_imageSelected);

			Add (x:(this.Width - _label.Width) / 2, 
			     y:_image.Height, 
			     d:_label);

			this.Visible = true;
			Enabled = true;

			// The placeholder starts selected, showing the tinted image and a pressed label.
			this.Selected = true;
		}

		public string DeviceType {
			get {
				return Device.DeviceType;
			}
		}

		/// <summary>
		/// Enablement is stored on the normal icon only; the selected icon and the label keep their
		/// own state.
		/// </summary>
		public override bool Enabled {
			get{return _image.Enabled;}
			set{ _image.Enabled = value;}
		}

		public bool IsDisabled {
			get;
			set;
		}

		public Device OrderableConfigEntity {
			get{return Device;}
		}

		public double Scale {
			set{
                // Both icons get the same scaled size, e.g. value 0.5 on an original 100x80 icon
                // gives 50x40. The panel scales the same way, and the label, whose size is
                // unchanged, is recentred under the new icon height.
                _imageSelected.Width = _image.Width = (int)(value * this._originalImageSize.Width);
                _imageSelected.Height = _image.Height = (int)(value * this._originalImageSize.Height);

                this.Width = (int)((double)value * (double)this._originalSize.Width);
                this.Height = (int)((double)value * (double)this._originalSize.Height);

				_label.X = (this.Width - _label.Width) / 2;
				_label.Y = _image.Height;
			}

		}

		public bool Selected{
			get{return _label.IsPressed;}
			set{
                // Exactly one of the two icons is visible, and the label's pressed state is what
                // the getter reads back.
                _imageSelected.Visible = value;
                _image.Visible = !value;
    

				_label.IsPressed = value;
			}
		}

        /// <summary>
        /// A device without a code set stays visible but disabled; one with a code set but no type
        /// is hidden; any other is shown and enabled. The label is hidden when the device has no
        /// label text.
        /// </summary>
        public void UpdateState()
        {
            if (string.IsNullOrEmpty(Device.CodeSet))
            {
                this.Visible = true;
                this.Enabled = false;
            }
            else if (string.IsNullOrEmpty(Device.DeviceType))
            {
                this.Visible = false;
                this.Enabled = true;
            }
            else
            {
                this.Visible = true;
                this.Enabled = true;
            }

            _label.Visible = !string.IsNullOrEmpty(Device.Label);
        }
	}
}
