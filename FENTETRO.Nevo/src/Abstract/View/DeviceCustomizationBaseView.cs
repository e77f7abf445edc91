/*
 * Lets the user finish setting up a device by choosing an icon from a drop-down image selector,
 * naming the device and opening a remote-look drawer that the derived class supplies. The
 * constructor places the combo button and the selector at the same spot, then the title, the name
 * field and the Finish button below them. It then calls AddRemoteCustomizationView, which has to
 * assign _customizationRemoteView before the constructor subscribes to it. Setting CurrentDevice
 * fills in the name, passes the device to the drawer and reloads the icons for the device's type.
 * Finish writes the chosen icon, name and remote settings back into that device and hands it to
 * the Finish event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Views.Interfaces;

namespace FENTETRO.Nevo.Abstract.View
{
    public abstract class DeviceCustomizationBaseView : Panel, IDeviceCustomizationView
    {
        #region Events

        public event FinishEventHandler Finish;
        
       
        #endregion

        #region Fields

        protected RemoteCustomizationViewBase _customizationRemoteView;

        protected Device _device;
        protected NevoInputText _deviceName;
        protected Text _deviceTypeListTitle;
        protected Button _imageComboBox;

        
        protected readonly ThemeManager _themes;
        
        /// <summary>
        /// Size used for each icon in the selector, 120 by 80.
        /// </summary>
        private static readonly Size DefaultIconSize = new Size(120, 80);
        private int _deviceNameY;

        private Button _finishButton;

        private ImageSelector<NevoTheme.Icons> _imgSelector;

        protected const int ControlsTopMargin = 20;
        #endregion
        #region Constructors

        protected DeviceCustomizationBaseView(int width, int height, ThemeManager themes, NevoTheme resourceIcons)
            : base(width, height)
        {
            if (themes == null)
            {
                throw new ArgumentNullException("themes");
            }
            if (resourceIcons == null)
            {
                throw new ArgumentNullException("resourceIcons");
            }

            _themes = themes;
            int offsetMiddle = 0;
            // Despite its name, 120 is used as the Y position of both the combo button and the
            // selector.
            const int deviceTypeIconsViewLeftOffset = 120;

            //Init _comboBoxControl
            _imageComboBox = themes.AppTheme.CreateLargeComboboxButton(200, 12);
            _imageComboBox.Clicked += OnImageComboBox_Clicked;
            _imageComboBox.HorizontalAlignment = Alignment.Center;
            Add(CenterX - _imageComboBox.CenterX + offsetMiddle, deviceTypeIconsViewLeftOffset, _imageComboBox);

            //Init the icon ImageSelector
            List<NevoTheme.Icons> icons = new List<NevoTheme.Icons>(_themes.AppTheme.GetDeviceImageResource("O"));
            // The selector starts with the icons for device type "O", and icons[0] is both its
            // initial and its default choice. An empty icon list would therefore throw at this
            // index.
            _imgSelector = new ImageSelector<NevoTheme.Icons>(icons, icons[0], icons[0], themes, themes.AppTheme, 600,
                150, icons.Count);
            _imgSelector.ImageSize = DefaultIconSize;
            _imgSelector.ListAligment = Alignment.Center;
            Add(CenterX - _imgSelector.CenterX + offsetMiddle, deviceTypeIconsViewLeftOffset, _imgSelector);
            _imgSelector.ImageSelected += OnImageSelected;
            _imgSelector.ImageSelectorClosed += _imageSelector_ImageSelectorClosed;
            _imgSelector.ShowProxy = false;

            Add(CenterX - _imageComboBox.CenterX + offsetMiddle, deviceTypeIconsViewLeftOffset, _imageComboBox);

            //Init DeviceTypeListTitle
            _deviceTypeListTitle = new Text(_themes.AppTheme.GetFontFor(FENTETRO.Nevo.Controls.NevoTheme.Elements.SetupTitle),
                string.Format(NevoResourceManager.GetString("Txt_DeviceIconTypeSelectTitle"), string.Empty));
            this.Add(this.CenterX - _deviceTypeListTitle.CenterX, 40, _deviceTypeListTitle);

            // The name field sits 40 pixels below the point where a full-height selector would
            // end, measured from the combo's top.
            _deviceNameY = _imageComboBox.Y + _imgSelector.Height + 40;

            //Init _deviceNameEdit
            _deviceName = new NevoInputText(themes.AppTheme, 350);
            _deviceName.TextChanged += Handle_deviceNameTextChanged;
            // Names are limited to 56 characters.
            _deviceName.MaxLength = 56;
            Add(CenterX - _deviceName.CenterX, _deviceNameY, _deviceName);

            _finishButton = resourceIcons.CreatePopupButton(FENTETRO.Nevo.Controls.NevoTheme.ImageResource.pop_okup_lt, FENTETRO.Nevo.Controls.NevoTheme.ImageResource.pop_okdown_lt, 180, NevoResourceManager.GetString("BtnFinish"));
            _finishButton.Clicked += OnFinishButtonClicked;
            // The Finish button goes 40 pixels below the name field.
            this.Add(this.CenterX - _finishButton.CenterX, _deviceNameY + _deviceName.Height + 40, this._finishButton);

            AddRemoteCustomizationView(themes, resourceIcons);
            // The remote look drawer (colour, keys, shape) slides in from the left, above the other controls.
            Add(0, ControlsTopMargin, _customizationRemoteView);
            _customizationRemoteView.StateChanged += Handle_customizationRemoteViewStateChanged;
        }

        #endregion

        #region Properties

        public Device CurrentDevice
        {
            get
            {
                return _device;
            }
           
            // A null device is stored, but the name, the drawer and the icons keep their previous
            // contents.
            set
            {
                _device = value;

                if (_device != null)
                {
                    _deviceName.Value = _device.Label;
                    _customizationRemoteView.CurrentDevice = _device;
                    SetDeviceTypeIcons(_device);
                }
            }
        }
        public RemoteCustomizationViewBase CustomizationRemoteView
        {
            get
            {
                return _customizationRemoteView;
            }
        }
        public string DeviceName
        {
            get
            {
                return _deviceName.Value;
            }

            // The name is set through Reset rather than by assigning Value.
            set
            {
                _deviceName.Reset(value);
            }
        }

        public string DeviceTypeListTitle
        {
            get
            {
                return _deviceTypeListTitle.Value;
            }
            set
            {
                _deviceTypeListTitle.Value = value;
            }
        }
        public ImageSelector<NevoTheme.Icons> DeviceTypeSelector
        {
            get
            {
                return _imgSelector;
            }
            private set
            {
                _imgSelector = value;
            }
        }
        #endregion

        public override bool Visible
        {
            // When shown, the name field, title and Finish button are moved so their centres line
            // up with the combo button's centre.
            set
            {
                if (value)
                {
                    
                   
                    _deviceName.X = _imageComboBox.X + _imageComboBox.CenterX - _deviceName.CenterX;
                    _deviceTypeListTitle.X = _imageComboBox.X + _imageComboBox.CenterX - _deviceTypeListTitle.CenterX;
                    _finishButton.X = _imageComboBox.X + _imageComboBox.CenterX - _finishButton.CenterX;
                }
                base.Visible = value;
               
            }
        }

        /// <summary>
        /// While the drawer reports true, the name field and the selector are hidden; false shows
        /// them again.
        /// </summary>
        private void Handle_customizationRemoteViewStateChanged(bool b)
        {
            _deviceName.Visible = !b;
            _imgSelector.Visible = !b;
        }
        private void Handle_deviceNameTextChanged(string text)
        {
            // Finish is enabled for any non-empty name. A name of only spaces still enables it,
            // but the click handler rejects it.
            _finishButton.Enabled = !string.IsNullOrEmpty(_deviceName.Value);
        }
        private void OnImageComboBox_Clicked(Button sender)
        {
            // The drop-down is centred on the panel and opens right under the combo button, which
            // stays pressed until a choice is made or the selector closes.
            _imgSelector.X = CenterX - _imgSelector.CenterX;
            _imgSelector.Y = _imageComboBox.Bottom;
            _imgSelector.ShowDropDown(true);
            _imageComboBox.IsPressed = true;
         
        }

        private void _imageSelector_ImageSelectorClosed()
        {
            _imageComboBox.IsPressed = false;
        }

        /// <summary>
        /// Nothing happens when the name is blank or whitespace, or when nothing listens to Finish.
        /// The values are written between SuppressEvents true and false, followed by one FireUpdate
        /// call, and then Finish receives the same device object. The icon is stored as the enum
        /// value's name.
        /// </summary>
        protected virtual void OnFinishButtonClicked(Button sender)
        {
            if (!string.IsNullOrWhiteSpace(_deviceName.Value))
            {
                if (Finish != null)
                {
                    CurrentDevice.SuppressEvents = true;
                    CurrentDevice.IsGhostedDevice = false;
                    CurrentDevice.Icon = _imgSelector.SelectedImage.ToString();
                    CurrentDevice.Label = _deviceName.Value;
                    CurrentDevice.Name = _customizationRemoteView.RemoteName;
                    CurrentDevice.RemoteShapeID = _customizationRemoteView.CurrentRemoteShapeId;
                    CurrentDevice.RemoteThemeID = _customizationRemoteView.CurrentRemoteThemeId;
                    CurrentDevice.ButtonThemeID = _customizationRemoteView.CurrentRemoteButtonThemeId;
                     CurrentDevice.SuppressEvents = false; 
                    CurrentDevice.FireUpdate();
                    Finish(CurrentDevice);
                }
            }
        }

        /// <summary>
        /// Shows the chosen icon on the combo button, then closes the drop-down and releases the
        /// combo.
        /// </summary>
        protected void OnImageSelected(NevoTheme.Icons selectedImage)
        {
            _imageComboBox.Icon = new Image(_themes.AppTheme[selectedImage]);
            _imgSelector.ShowDropDown(false);
            _imageComboBox.IsPressed = false;
        }

        /// <summary>
        /// A press outside the open drawer closes it. The press is then handled by the base panel
        /// in either case.
        /// </summary>
        public override bool HandleDown(int x, int y)
        {
            if (_customizationRemoteView.IsOpen)
            {
                if (!_customizationRemoteView.Contains(x, y))
                {
                    _customizationRemoteView.Close();
                }
            }

            return base.HandleDown(x, y);
        }

        /// <summary>
        /// Unlike the CurrentDevice setter, this passes the device to the drawer only and leaves
        /// the name field and the icons unchanged.
        /// </summary>
        public void SetCurrentDevice(Device device)
        {
            _device = device;
            if (_device != null)
            {
                _customizationRemoteView.CurrentDevice = _device;
            }
        }

        /// <summary>
        /// Loads the icons for the device's type into the selector. It selects the device's stored
        /// icon only when that name is in the list; otherwise the selector keeps whatever
        /// ReinitImages chose. The combo then shows the selected image in both cases.
        /// </summary>
        public void SetDeviceTypeIcons(Device deviceForSet)
        {

            List<NevoTheme.Icons> icons = new List<NevoTheme.Icons>();
            bool isDeviceTypeIconIncludeInList = false;
            foreach (NevoTheme.Icons theme in _themes.AppTheme.GetDeviceImageResource(deviceForSet.DeviceType))
            {
                var tempDevice = new Device
                {
                    DeviceType = deviceForSet.DeviceType,
                    CodeSet = deviceForSet.DeviceType + "????",
                    Icon = theme.ToString()
                };

                // The icon name is parsed back from tempDevice.Icon. A match needs that name to
                // equal the device's Icon string exactly.
                NevoTheme.Icons devTheme = (NevoTheme.Icons)Enum.Parse(typeof(NevoTheme.Icons), tempDevice.Icon);
                if (!string.IsNullOrEmpty(deviceForSet.Icon) && devTheme.ToString() == deviceForSet.Icon)
                {
                    isDeviceTypeIconIncludeInList = true;
                }
                icons.Add(devTheme);
            }
           

            _imgSelector.ReinitImages(icons.ToArray());

            if ((!string.IsNullOrEmpty(deviceForSet.Icon)) && (isDeviceTypeIconIncludeInList) ) 
                {
               
                _imgSelector.SetButton((NevoTheme.Icons)Enum.Parse(typeof(NevoTheme.Icons), deviceForSet.Icon));
            }
           
            _imageComboBox.Icon = new Image(_themes.AppTheme[_imgSelector.SelectedImage]);
        }
        #region Methods

        /// <summary>
        /// Must assign _customizationRemoteView. It is called from the base constructor, before the
        /// body of any derived constructor runs.
        /// </summary>
        protected abstract void AddRemoteCustomizationView(ThemeManager themes, NevoTheme resourceIcons);
        #endregion
        #region Nested type: FinishEventHandler

        /// <summary>
        /// Receives the device after Finish has written the user's choices into it.
        /// </summary>
        public delegate void FinishEventHandler(Device device);

        #endregion
    }
}
