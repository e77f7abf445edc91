/*
 * Dialog for adding a new room or changing the name and icon of an existing one. Setting Room
 * chooses the mode and the title. InitControls builds the icon combo box, its drop-down
 * ImageSelector and the name input, and each key press re-checks whether OK may be enabled. When
 * the dialog closes, OnDialogResult builds an add or edit controller; on OK it fills the
 * controller's RoomContext from the input and the selected icon and runs it, and on cancel it
 * clears the dialog.
 */
namespace FENTETRO.Nevo.Views.Landscape
{
    using System;
    using System.Linq;
    using System.Text;
    using FENTETRO.Nevo.Controls;

    using com.fentetro.nevo.render;
    using Button = com.fentetro.nevo.render.Button;
    using Flow.Abstract;
    using Flow.Implementation.RoomFlow;
    using Flow.Implementation.RoomFlow.Add;
    using Flow.Implementation.RoomFlow.Edit;
    using Config;

    using FENTETRO.NevoCommon.Interfaces;
    using FENTETRO.Services;

    /// <summary>
    /// Represents add room dialog.
    /// </summary>
    public class RoomEditDialog : LabelIconEditDialog<NevoTheme.DeviceIcons>
    {
        /// <summary>
        /// Holds the dialog mode.
        /// </summary>
        public enum Mode
        {
            /// <summary>
            /// Dialog initiated from adding a new room
            /// </summary>
            Add,
            /// <summary>
            /// Dialog initiated from editing a room
            /// </summary>
            Edit
        }
        
        /// <summary>
        /// These are resource keys, passed to NevoResourceManager.GetString rather than shown
        /// directly.
        /// </summary>
        private const string DEFAULT_ROOM = "Txt_DefaultRoom";
        private const string EMPTY_ROOM_TEXT = "EmptyRoomText";
        private const string MENU_ADD_ROOM = "MenuAddRoom";
        private const string MENU_EDIT_ROOM = "MenuEditRoom";

        private RoomEditDialog.Mode _mode;
        private Room _room;        

        /// <summary>
        /// Sets the delegate to be invoked when the room dialog is closed
        /// </summary>
        public event EventHandler OnRoomEditFinished;

        /// <summary>
        /// Represents add room dialog.
        /// </summary>
        /// <param name="themes">The theme manager.</param>
        /// <param name="config">The config.</param>
        public RoomEditDialog(ThemeManager themes, Configuration config)
            : base(themes, config)
        {
            // The error box text is fixed here to the room-exists message.
            _errorMessageBox.SetInformation(NevoResourceManager.GetString("msg_RoomErrorTitle"), NevoResourceManager.GetString("msg_RoomExists"), false);
        }

        public Room Room
        {
            get
            {
                return this._room;
            }
            set
            {
                this._room = value;
                // UpdateHeaderText and SetImage use _headerText, _imageComboBox and
                // _imageSelector, so Room should be set only after InitControls has created them.
                this.UpdateHeaderText();
                // A null room means Add and any other room means Edit. Add also resets the icon to
                // living.
                this._mode = this._room != null ? Mode.Edit : Mode.Add;
                if (this._room == null)
                {
                    SetImage(NevoTheme.DeviceIcons.living);
                }
            }
        }
       
        /// <summary>
        /// Gets the dialog mode - whether a room is being added or edited
        /// </summary>
        public Mode WizardMode
        {
            get
            {
                return this._mode;
            }
        }

        private void CreateHeaderText()
        {
            string title = this._room == null ? NevoResourceManager.GetString(RoomEditDialog.MENU_ADD_ROOM) : NevoResourceManager.GetString(RoomEditDialog.MENU_EDIT_ROOM);
            
            this._headerText = new Text(_theme.GetFontFor(this), title);
            this.AddControl(this._headerText, Alignment.Center, Alignment.Beginning, 0, 15, 0);
        }

        /// <summary>
        /// The combo box keeps its pressed look until the selector closes or an image is picked,
        /// and both of those clear IsPressed.
        /// </summary>
        private void OnImageComboBox_Clicked(Button sender)
        {
            _imageSelector.X = _imageComboBox.X;
            _imageSelector.Y = _imageComboBox.Bottom;
            _imageSelector.ShowDropDown(true);
            _imageComboBox.IsPressed = true;
        }

        private void _imageSelector_ImageSelectorClosed()
        {
            _imageComboBox.IsPressed = false;
        }

        protected virtual Controller<RoomContext> InitController()
        {
            Controller<RoomContext> controller;

            if (_room == null)
            {
                // Both controllers take the first location and the first user in the config, so
                // those lists must not be empty. For adds, the room passed is null.
                controller = new AddRoomController(SetupManager.Singleton, BlasterManager.Singleton, DeviceManager.Singleton, this._config.AllLocations[0], this._config.AllUsers[0], this._room, this._config);
            }
            else
            {
                controller = new EditRoomController(SetupManager.Singleton, BlasterManager.Singleton, DeviceManager.Singleton, this._config.AllLocations[0], this._config.AllUsers[0], this._room, _config);
            }

            return controller;
        }

        protected override void InitControls(ThemeManager themes)
        {
            base.InitControls(themes);

            this._input.MaxLength = 56;
            // For adds the input is prefilled with the default room name, and for edits with the
            // room's Label.
            this._input.Reset(NevoResourceManager.GetString(EMPTY_ROOM_TEXT), this._room == null ? NevoResourceManager.GetString(DEFAULT_ROOM) : this._room.Label);
            
            // A stored Icon must be a DeviceIcons name, because Enum.Parse throws otherwise. It
            // matches what OnDialogResult stores through SelectedImage.ToString().
            NevoTheme.DeviceIcons selectedImage = this._room == null || _room.Icon == null ?  NevoTheme.DeviceIcons.living : (NevoTheme.DeviceIcons)Enum.Parse(typeof(NevoTheme.DeviceIcons), _room.Icon);

            _imageComboBox = themes.AppTheme.CreateLargeComboboxButton(150, 12);
            _imageComboBox.Clicked += new ButtonDelegate(OnImageComboBox_Clicked);
            _imageComboBox.Icon = new Image(_theme[selectedImage]);
            _imageComboBox.HorizontalAlignment = Alignment.Beginning;

            _imageSelector = new ImageSelector<NevoTheme.DeviceIcons>(themes.AppTheme.RoomIcons, NevoTheme.DeviceIcons.living, selectedImage, themes, themes.AppTheme, 100, 100, 4);
            _imageSelector.ImageSelected += new FENTETRO.Nevo.Controls.ImageSelector<NevoTheme.DeviceIcons>.ImageSelectedEventHandler(OnImageSelected);
            _imageSelector.ImageSelectorClosed += new EmptyDelegate(_imageSelector_ImageSelectorClosed);

            // The header is created before the combo box is placed because the combo box's Y
            // offset uses the header's height; for example, a header 30 high puts the combo box at
            // 80.
            CreateHeaderText();
            _imageSelector.ShowProxy = false;

            this.AddControl(_imageComboBox, Alignment.Center, Alignment.Beginning, 0, 50 + this._headerText.Height, 0);

            // The selector sits at the combo box's X and Bottom, the same spot
            // OnImageComboBox_Clicked moves it to. The input is placed by the difference of the
            // two CenterX values, 20 below the combo box.
            this.Add(_imageComboBox.X, _imageComboBox.Bottom, _imageSelector);
            this.Add(this.CenterX - this._input.CenterX, _imageComboBox.Bottom + 20, this._input);

            // OK starts disabled unless the prefilled name passes ValidateInputLabel.
            _ok.Enabled = ValidateInputLabel();
                       
            // Every close goes through OnDialogResult, whether the result is OK or not.
            this.Closed += new PopupDelegate(this.OnDialogResult);
        }

        protected override void OnImageSelected(NevoTheme.DeviceIcons selectedImage)
        {
            base.OnImageSelected(selectedImage);

            _imageComboBox.Icon = new Image(_theme[selectedImage]);
            _imageSelector.ShowDropDown(false);
            _imageComboBox.IsPressed = false;
        }

        protected void UpdateHeaderText()
        {
            this._headerText.Value= this._room == null ? NevoResourceManager.GetString(RoomEditDialog.MENU_ADD_ROOM) : NevoResourceManager.GetString(RoomEditDialog.MENU_EDIT_ROOM);
        }

        protected bool ValidateInputLabel()
        {
            // An input that is valid but holds only whitespace, such as three spaces, trims to
            // empty and keeps OK disabled.
            if (_input.IsValueValid == true && _input.Value.Trim() != String.Empty)
            {
                return true;
            }
            return false;
        }

        public override void ClearDialog()
        {
            base.ClearDialog();            

            this._input.Reset(NevoResourceManager.GetString(EMPTY_ROOM_TEXT), NevoResourceManager.GetString(DEFAULT_ROOM));
            this._headerText.Value = NevoResourceManager.GetString(RoomEditDialog.MENU_ADD_ROOM);
            _ok.Enabled = ValidateInputLabel();
            // The field is assigned directly rather than through Room, so _mode and the icon are
            // left as they were.
            _room = null;
        }

        public override bool HandleKey(int unicode)
        {
            bool dirty = base.HandleKey(unicode);
            
                // This is re-checked after every key so that OK follows the current text.
                _ok.Enabled = ValidateInputLabel();
            
            return dirty;
        }

        /// <summary>
        /// Invokes the delegate assigned to the room dialog closure
        /// </summary>
        /// <param name="dialog"></param>
        public virtual void OnDialogResult(Popup dialog)
        {
            // The controller type is chosen from _room as it stands when the dialog closes, and
            // the controller is created even on cancel.
            var controller = InitController();

            if (dialog.DialogResult == PopupResult.OK)
            {
                controller.Context.Icon = this._imageSelector.SelectedImage.ToString();
                // Name and Label both get the trimmed input.
                controller.Context.Name = this._input.Value.Trim();
                controller.Context.Label = this._input.Value.Trim();

                controller.ProcessRequest();

                if (this._room == null)
                {
                    // For an add, the last entry in AllRooms after ProcessRequest is taken as the
                    // new room. A later close of this dialog therefore builds an
                    // EditRoomController unless ClearDialog or Room resets _room.
                    this._room = controller.Context.Config.AllRooms.Last();
                }

                if (OnRoomEditFinished != null)
                {
                    OnRoomEditFinished(this, EventArgs.Empty);
                }
            }
            else
            {
                this.ClearDialog();
            }
            // This runs after both branches, so the selector is reset whether the dialog was
            // confirmed or cancelled.
            _imageSelector.Reset();
        }

        /// <summary>
        /// Updates both the combo box icon and the selector's choice, and that choice is what
        /// OnDialogResult stores.
        /// </summary>
        public void SetImage(NevoTheme.DeviceIcons image)
        {
            _imageComboBox.Icon = new Image(_theme[image]);
            _imageSelector.SelectedImage = image;
        }

        public void SetRoomName(string roomName)
        {
            // Resets the input with the name alone and re-validates it, so OK matches the new
            // text.
            _input.Reset(roomName);
            _ok.Enabled = ValidateInputLabel();  
        }
    }
}
