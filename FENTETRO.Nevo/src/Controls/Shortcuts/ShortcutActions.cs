/*
 * Shows a shortcut's recording controls: a record panel with an optional remove button, and a stop
 * panel shown while recording, both stacked at the same spot. Mode decides which panel and which
 * buttons are visible, and where the buttons sit. The buttons raise Delete, Start and Stop. Start
 * and Stop also switch Mode and tell the active view's tab control to begin or end recording. The
 * same file holds a popup that reports a failed recording and closes with Ok.
 */
using System;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Controls.Shortcuts {
    public class ShortcutActions : com.fentetro.nevo.render.Panel {
        #region Properties
        /// <summary>
        /// Horizontal distance of each button from the panel centre, and also the top offset of
        /// both panels.
        /// </summary>
        private const int ButtonGaps = 50;
        private com.fentetro.nevo.render.Button _btnRemove;
        private com.fentetro.nevo.render.Button _btnAdd;
        private com.fentetro.nevo.render.Panel _pnlRec;
        private com.fentetro.nevo.render.Panel _pnlStop;
        private com.fentetro.nevo.render.Text _lblRemove;
        /// <summary>
        /// Never holds EditRecorded, because the setter stores it as Edit.
        /// </summary>
        private ActionMode _mode;
        public event EventHandler Delete;
        public event EventHandler Start;
        public event EventHandler Stop;
        #endregion Properties

        public ShortcutActions ( NevoTheme theme,
            int width = 700, int height = 400 )
            : base(width, height) {
            _pnlRec = new com.fentetro.nevo.render.Panel(width, height);
            var txtIntro = new com.fentetro.nevo.render.Text(theme.GetFont(14), StringResourcesManager.GetResourceString("RecAddTxt"));
            txtIntro.Tint = theme.ProgramDescriptionColor;
            txtIntro.Width = width;
            txtIntro.Justification = com.fentetro.nevo.render.Alignment.Center;
            _pnlRec.Add(_pnlRec.CenterX - txtIntro.CenterX, 0, txtIntro);

            var text = new com.fentetro.nevo.render.Text(theme.GetFont(14), StringResourcesManager.GetResourceString("RecRemoveTxt"));
            text.Tint = theme.ProgramDescriptionColor;
            text.Width = width;
            _lblRemove = text;
            _lblRemove.Justification = com.fentetro.nevo.render.Alignment.Center;
            _pnlRec.Add(_pnlRec.CenterX - _lblRemove.CenterX, txtIntro.Height + 20, _lblRemove);

            _btnRemove = theme.CreateWizardButton(NevoResourceManager.GetString("Bt_Remove" ),
                new com.fentetro.nevo.render.Image(theme[NevoTheme.Icons.editicondelete]), null, null);

            _btnRemove.Clicked += onRemove;
            // The X given here is overwritten below; only the Y, 100 pixels under the remove text,
            // remains, and it also serves as the button row of the stop panel.
            _pnlRec.Add(_pnlRec.CenterX - 20 - _btnRemove.Width, _lblRemove.Bottom + 100, _btnRemove);
            _btnRemove.X = _pnlRec.CenterX - _btnRemove.Width - ButtonGaps;

            _btnAdd = theme.CreateWizardGreenButton(NevoResourceManager.GetString("RecShortcut"),
                new com.fentetro.nevo.render.Image(theme[NevoTheme.Setup.record_now_button]), null, null);

            _btnAdd.Clicked += onStart;
            _pnlRec.Add(_pnlRec.CenterX + 20 , _btnRemove.Y, _btnAdd);
            // With the panel's CenterX at 350 and a 120-wide remove button, remove sits at 350 -
            // 120 - 50 = 180 and record at 400, leaving a 100-pixel gap around the centre.
            _btnRemove.X = _pnlRec.CenterX - _btnRemove.Width - ButtonGaps;
            _btnAdd.X = _pnlRec.CenterX + ButtonGaps;
            this.Add(0, ButtonGaps, _pnlRec);

            _pnlStop = new com.fentetro.nevo.render.Panel(width, height);
            // Hidden until Mode becomes Recording.
            _pnlStop.Visible = false;
            var txtRec = new com.fentetro.nevo.render.Text(theme.GetFont(14), StringResourcesManager.GetResourceString("RecNowTxt"));
            txtRec.Tint = theme.ProgramDescriptionColor;
            txtRec.Width = width;
            txtRec.Justification = com.fentetro.nevo.render.Alignment.Center;
            _pnlStop.Add(_pnlStop.CenterX - txtRec.CenterX, 0, txtRec);
            var lblRec = new com.fentetro.nevo.render.Label(
                new com.fentetro.nevo.render.Text(theme.GetFont(14), StringResourcesManager.GetResourceString("RecStopTxt")) {
                    Tint = theme.ProgramDescriptionColor,
                    Width = width
                })
                {
                    LabelAlignnment = com.fentetro.nevo.render.Alignment.Center
                };
            _pnlStop.Add(_pnlStop.CenterX - lblRec.CenterX, txtRec.Height + 20, lblRec);
            var btnStop = theme.CreateWizardGreenButton(NevoResourceManager.GetString("StopRecShortcut" ),
                new com.fentetro.nevo.render.Image(theme[NevoTheme.Setup.stop_recording_button]), null, null);

            btnStop.Clicked += onStop;
            // Reuses the remove button's Y so the stop button lines up with the record row.
            _pnlStop.Add(_pnlStop.CenterX - btnStop.CenterX, _btnRemove.Y, btnStop);
            this.Add(0, ButtonGaps, _pnlStop);

        }
        /// <summary>
        /// Recording shows only the stop panel; Edit (EditRecorded is stored as Edit) shows remove
        /// with the record button; any other mode centres the record button alone.
        /// </summary>
        public ActionMode Mode {
            get {
                return _mode;
            }
            set {
                _mode = value == ActionMode.EditRecorded ? ActionMode.Edit : value;
                _pnlRec.Visible = _mode != ActionMode.Recording;
                _pnlStop.Visible = _mode == ActionMode.Recording;
                if (_mode == ActionMode.Edit) {
                    _btnRemove.Visible = true;
                    _lblRemove.Visible = true;
                    // Remove is placed left of centre and record right of it, each ButtonGaps
                    // away.
                    _btnAdd.X = CenterX + ButtonGaps;
                    _btnRemove.X = _pnlRec.CenterX - ButtonGaps - _btnRemove.Width;
                }
                else {
                    _btnRemove.Visible = false;
                    _lblRemove.Visible = false;
                    // Centres the record button alone in the record panel.
                    _btnAdd.X = _pnlRec.CenterX - _btnAdd.CenterX;
                }
            }
        }

        private void onRemove ( com.fentetro.nevo.render.Button sender ) {
            if (Delete != null) {
                Delete(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Mode changes before Start is raised, so handlers already see Recording; the active
        /// view's tab control is notified only when it exists.
        /// </summary>
        private void onStart ( com.fentetro.nevo.render.Button sender ) {
            Mode = ActionMode.Recording;
            if (Start != null) {
                Start(this, EventArgs.Empty);
            }
            if ( NevoSmart.Instance.ActiveView.TabControl != null ) {
                NevoSmart.Instance.ActiveView.TabControl.StartRecordingShortcut();
            }
        }

        /// <summary>
        /// Goes back to Edit, so the remove button and its text show again after a recording.
        /// </summary>
        private void onStop ( com.fentetro.nevo.render.Button sender ) {
            Mode = ActionMode.Edit;
            if (Stop != null) {
                Stop(this, EventArgs.Empty);
            }
            if (NevoSmart.Instance.ActiveView.TabControl != null) {
                NevoSmart.Instance.ActiveView.TabControl.StopRecordingShortcut();
            }
        }
        public override bool HandleDown(int x, int y) {
            return base.HandleDown(x, y);
        }

    }

    /// <summary>
    /// Represents a widget shown when system notifies user when a macro can't be record
    /// </summary>
    internal class ShortcutRecordingFailedPopup : PopupBox {
        /// <summary>
        /// The message spans the width minus a 20-pixel margin on each side, and the OK button, the
        /// only button added here, is centred 40 pixels above the bottom.
        /// </summary>
        public ShortcutRecordingFailedPopup (NevoTheme theme, int width = 400, int height = 280)
            : base(theme, width, height) {
            // add intro text
            var txtRecordFailed = new com.fentetro.nevo.render.Text(theme.GetFont(16),
                NevoResourceManager.GetString("RecordFailed"));
            txtRecordFailed.Width = width-40;
            Add(20, 40, txtRecordFailed);
            // add OK button
            com.fentetro.nevo.render.Button okButton = theme.CreateOkButton();
            okButton.Clicked += onOkButton;
            Add(CenterX - okButton.CenterX, Height - okButton.Height - 40, okButton);
        }
        /// <summary>
        /// Closes the popup with PopupResult.Ok.
        /// </summary>
        private void onOkButton ( com.fentetro.nevo.render.Button sender ) {
            Close(com.fentetro.nevo.render.PopupResult.Ok);
        }

    }
}
