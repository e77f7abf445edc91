/*
 * Shows one device as a 130×448 tile: device icon, remote body image, a toggle of stacked
 * key-group images, and a truncated name label. The public constructor resolves the remote texture
 * and button theme from the device's theme ids and chains to the private one, which builds the
 * visuals. It then records the shape, theme ids and name that Equals and GetHashCode compare. Key
 * groups are rebuilt whenever the device raises PagesSorted, and Selected maps onto the toggle's
 * pressed state.
 */
namespace FENTETRO.Nevo.Controls
{
	using com.fentetro.nevo.render;
	using Image = com.fentetro.nevo.render.Image;
	using System.Drawing;
	using System.Linq;
	using FENTETRO.Nevo.Config;
	using FENTETRO.Nevo.Enums;
	using FENTETRO.Nevo.Interfaces;

	public class MiniRemoteItem : Panel, IOrderable<Device>
	{
		private const int IconOffset = 20;
		private const int IconSize = 0x30;
		private const string MORE = "txt_More";
		/// <summary>
		/// These five identity fields are set only by the public constructor, after the private one
		/// has returned, and feed Equals and GetHashCode.
		/// </summary>
		private string _buttonThemeId;
		private string _itemName;
		private string _remoteThemeId;
		private int _shapeId;
		private Texture _texture;
		protected Text _advDn;
		protected Text _advUp;
		protected ButtonTheme _buttonTheme;
		protected Device _device;
		protected Panel _dn;
		protected com.fentetro.nevo.render.Toggle _keys;
		protected Image _remoteImage;
		protected ThemeManager _themes;
		protected Panel _up;

		public MiniRemoteItem(ThemeManager themes, int shapeId, Device device) : this(themes, new Image(themes.GetRemoteTheme(device.RemoteThemeID)[(RemoteShapeType) shapeId]), themes.GetButtonTheme(device.ButtonThemeID), device)
		{
			this._texture = themes.GetRemoteTheme(device.RemoteThemeID)[(RemoteShapeType) shapeId];
			this._shapeId = shapeId;
			this._remoteThemeId = device.RemoteThemeID;
			this._buttonThemeId = device.ButtonThemeID;
			this._itemName = device.Name;
		}

		private MiniRemoteItem(ThemeManager themes, Image remote, ButtonTheme buttons, Device device) : base(130, 0x1c0)
		{
			Image image;
			this._themes = themes;
			this._device = device;
			// Through this handler the device holds a reference to the tile, and the tile's key
			// images are rebuilt when the pages are re-sorted.
			this._device.PagesSorted += this.OnDevicePagesSorted;
			this._remoteImage = remote;
			this._buttonTheme = buttons;
			// UCE devices get an activity icon for the device itself and others get the icon for
			// their type; both are then forced to 48×48.
			if (this._device.IsUCEDevice)
			{
				image = this._themes.AppTheme.GetUCEActivitySmallIcon(this._device);
			}
			else
			{
				image = this._themes.AppTheme.GetDeviceIcon(this._device.DeviceType);
			}
			image.Height = 0x30;
			image.Width = 0x30;
			this._advUp = new Text(this._themes.AppTheme.GetFontFor(NevoTheme.Elements.DeviceDrawer), NevoResourceManager.GetString("txt_More"));
			this._advDn = new Text(this._themes.AppTheme.GetFontFor(NevoTheme.Elements.DeviceDrawer), NevoResourceManager.GetString("txt_More"));
			this._advDn.Tint = this._themes.AppTheme.GetSelectionColor(NevoTheme.Elements.DeviceDrawer);
			if (this._device != null)
			{
				this._advUp.Tint = MiniRemoteTemplate.GetMoreColor(themes.GetRemoteTheme(this._device.RemoteThemeID), buttons);
			}
			// Both key panels must exist before AddKeyGroups fills them and before the toggle
			// wraps them.
			this._up = new Panel(130, 300);
			this._dn = new Panel(130, 300);
			this.AddKeyGroups(buttons);
			this._keys = new com.fentetro.nevo.render.Toggle(this._up, this._dn, null, null);
			// The label uses Brand, else Name. If Name is empty, it uses Label when Brand is also
			// empty, and otherwise copies Brand into the device's Name, which changes the device.
			string label = this._device.Brand;
			if (string.IsNullOrEmpty(this._device.Brand))
			{
				label = this._device.Name;
			}
			if (string.IsNullOrEmpty(this._device.Name))
			{
				if (string.IsNullOrEmpty(this._device.Brand))
				{
					label = this._device.Label;
				}
				else
				{
					label = this._device.Name = this._device.Brand;
				}
			}
			Text text3 = new Text(this._themes.AppTheme.GetFontFor(NevoTheme.Elements.DeviceDrawer), label);
			text3.Truncate = true;
			(text3).Width = 110;
			// The icon is centred at y 20, the remote body sits at y 80, and the key toggle is
			// overlaid from y 110.
			base.Add<Image>((base.Width - (image).Width) / 2, 20, image);
			base.Add<Image>(0, 80, this._remoteImage);
			base.Add<com.fentetro.nevo.render.Toggle>(0, 110, this._keys);
			// The label is centred vertically in the space below the remote.
			base.Add<Text>((base.Width - (text3).Width) / 2, remote.Y + remote.Height + ((base.Height - remote.Y - remote.Height - text3.Height) / 2), text3);
		}

		/// <summary>
		/// Stacks a group's up and down images at count × this image's height + 3, so spacing is
		/// even only when the images share a height; groups without images are skipped.
		/// </summary>
		private void AddKeyGroup(ButtonTheme buttonTheme, string groupName)
		{
			ButtonTheme.ButtonPageImages buttonPageImages = buttonTheme.GetButtonPageImages(groupName);
			if (!(buttonPageImages.IsEmpty))
			{
				this._up.Add<Image>(0, (this._up.Count * buttonPageImages.Up.Height) + 3, buttonPageImages.Up);
				this._dn.Add<Image>(0, (this._dn.Count * buttonPageImages.Down.Height) + 3, buttonPageImages.Down);
			}
		}

		/// <summary>
		/// Rebuilds both panels from the device's pages in Order sequence, leaving out the page
		/// whose label matches the localised "Advanced" string. Each panel ends with its More text
		/// at y 238. Nothing is cleared or added when the device has no pages.
		/// </summary>
		private void AddKeyGroups(ButtonTheme buttonTheme)
		{
			this._buttonTheme = buttonTheme;
			if ((this._device != null) && (this._device.Pages != null))
			{
				this._up.Clear();
				this._dn.Clear();
				foreach (Page page in (from p in this._device.Pages.ToList<Page>() select p).OrderBy(p => p.Order).ToList<Page>())
				{
					if (page.Label != NevoResourceManager.GetString("Advanced"))
					{
						this.AddKeyGroup(buttonTheme, page.Label);
					}
				}
				this._up.Add<Text>((this.Width - (this._advUp).Width) / 2, 0xee, this._advUp);
				this._dn.Add<Text>((this.Width - (this._advDn).Width) / 2, 0xee, this._advDn);
			}
		}

		public override bool Equals(object obj)
		{
			if (!(obj is MiniRemoteItem))
			{
				return false;
			}
			MiniRemoteItem item = obj as MiniRemoteItem;
			// Tiles are equal when they share the hash, the same texture object, the same device
			// under == and the name captured at construction.
			return ((((item.GetHashCode() == this.GetHashCode()) && (item._texture == this._texture)) && (item._device == this._device)) && (item._itemName == this._itemName));
		}

		public override int GetHashCode()
		{
			// XOR of the shape id and both theme ids; the name and device are left to Equals.
			return ((this._shapeId.GetHashCode() ^ this._remoteThemeId.GetHashCode()) ^ this._buttonThemeId.GetHashCode());
		}

		private void OnDevicePagesSorted()
		{
			this.AddKeyGroups(this._buttonTheme);
		}

		public Device Device
		{
			get
			{
				return this._device;
			}
		}

		public Device OrderableConfigEntity
		{
			get
			{
				return this._device;
			}
		}

		public bool Selected
		{
			get
			{
				return this._keys.IsPressed;
			}

			set
			{
				this._keys.IsPressed = value;
			}
		}
	}
}
