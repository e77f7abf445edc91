/*
 * Settings page offering three mutually exclusive rows (horizontal lock, vertical lock and dynamic
 * rotation), built as a radio group from toggles. Each row's transparent full-width toggle
 * forwards taps to the row's visible toggle. That toggle's StateChanged handler clears the other
 * two rows, writes AppSettings at once and marks the page dirty. Show reloads the toggles from
 * AppSettings and clears the dirty flag, and SaveData asks the activity to reapply the lock only
 * when something changed.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Config;

namespace FENTETRO.Nevo.Controls.Settings
{
    public class OrientationSettingsPage : SettingsPageBase
    {
        const int Gap = 20;
        const int TopOffset = 15;

        #region Private Members

   
        private Toggle _radioDynamic;
        private Toggle _radioHorizontal;
        private Toggle _radioVertical;

        #endregion

        #region Controls
        #endregion

        #region Constructor

        public OrientationSettingsPage(Drawable parent, Configuration config, ThemeManager themes, string title) : base(parent, config, themes, title, SettingsPageIndex.OrientationLock)
        {

        }


        #endregion

        #region Overrides

       
       protected override int RowsVerticalMargin
        {
            get
            {
                return 5;
            }
        }
        
        protected override int LabelHorizontalSpace
        {
            get
            {
                return 30;
            }
        }

        /// <summary>
        /// Children are added in the order caption, visible toggle, full-row toggle, so CreateBody
        /// reaches the visible toggle as rowPanel[1]. The full-row toggle covers the whole row and
        /// carries the visible toggle in Tag, which makes the caption area tappable too.
        /// </summary>
        private Panel CreateRow(string caption, bool checkedValue)
       {
           Panel rowPanel = new Panel(this.Width, 45);

           Text label = CreateCaptionText(caption);
           rowPanel.Add(LabelHorizontalSpace, rowPanel.CenterY - label.CenterY, label);
           Toggle bg = _themes.AppTheme.CreateToggle(null);
                      
           rowPanel.Add(rowPanel.Right - bg.Width - SettingsPageBase.HORISONRAL_MARGIN, rowPanel.CenterY - bg.CenterY, bg);
          
           Toggle toggle = new Toggle(new com.fentetro.nevo.render.Shape(rowPanel.Width, rowPanel.Height, ShapeType.Rectangle, System.Drawing.Color.Transparent),
                   new com.fentetro.nevo.render.Shape(rowPanel.Width, rowPanel.Height, ShapeType.Rectangle, System.Drawing.Color.Transparent), null, null);

           rowPanel.Add(0, 0, toggle);

           toggle.StateChanged += new ButtonDelegate(bg_StateChanged);

           toggle.Tag = bg;
           return rowPanel;

       }

    

       /// <summary>
       /// Only ever presses the target and never releases it, so tapping an already selected row
       /// changes nothing; releasing happens in the page handlers when another row is chosen.
       /// </summary>
       private void bg_StateChanged(Button sender)
       {
           if(sender != null && sender.Tag is Toggle)
           {
               Toggle bt = sender.Tag as Toggle;
               if(!bt.IsPressed)
               {
                   bt.IsPressed = true;
                   bt.FireStateChanged();
               }
           }
       }

       private void textButton_Clicked(Button sender)
       {
           if (sender != null && sender.Tag is Toggle)
           {
               Toggle bt = sender.Tag as Toggle;
               if (!bt.IsPressed)
               {
                   bt.IsPressed = true;
                   bt.FireStateChanged();
               }

           }
       }

        void _radioDynamic_StateChanged(Button sender)
        {
            // The IsPressed check makes this handler ignore state changes that release the toggle.
            if(_radioDynamic.IsPressed)
            {
                // Dynamic rotation is stored as an unlocked orientation, and OrientationMode keeps
                // whatever value it had before.
                AppSettings.Instance.OrientationLock = false;  
                _radioHorizontal.IsPressed = false;
                _radioVertical.IsPressed = false;
                _isDirty = true;
            }
        }

        void _radioHorizontal_StateChanged(Button sender)
        {
            if (_radioHorizontal.IsPressed)
            {
                AppSettings.Instance.OrientationLock = true;
                AppSettings.Instance.OrientationMode = Orientation.Horizontal;
                _radioDynamic.IsPressed = false;
                _radioVertical.IsPressed = false;
                _isDirty = true;
            }
        }

        void _radioVertical_StateChanged(Button sender)
        {
            if (_radioVertical.IsPressed)
            {
                AppSettings.Instance.OrientationLock = true;
                AppSettings.Instance.OrientationMode = Orientation.Vertical;
                _radioHorizontal.IsPressed = false;
                _radioDynamic.IsPressed = false;
                _isDirty = true;
            }
        }


        protected override void CreateBody()
        {

            // The rows stack with Gap pixels between them and a separator line at each row's
            // bottom; no line follows the last row.
            Panel rowHorizontal = CreateRow(NevoResourceManager.GetString("OrientationSetings_Horizontal"), false);
            this.Add(0, TopOffset, rowHorizontal);

            _radioHorizontal = rowHorizontal[1] as Toggle;
            _radioHorizontal.StateChanged += new ButtonDelegate(_radioHorizontal_StateChanged);

           Image line = new Image(_themes.AppTheme[NevoTheme.Setup.line_seperator]);
           line.Width = rowHorizontal.Width;
           this.Add(0, rowHorizontal.Bottom, line);

           Panel rowVertical = CreateRow(NevoResourceManager.GetString("OrientationSetings_Vertical"), false);
           this.Add(0, rowHorizontal.Bottom + Gap, rowVertical);

           _radioVertical = rowVertical[1] as Toggle;
           _radioVertical.StateChanged += new ButtonDelegate(_radioVertical_StateChanged);


           Image line1 = new Image(_themes.AppTheme[NevoTheme.Setup.line_seperator]);
           line1.Width = rowVertical.Width;
           this.Add(0, rowVertical.Bottom, line1);


           Panel rowDynamicRotation = CreateRow(NevoResourceManager.GetString("OrientationSetings_Dynamic"), false);
           this.Add(0, rowVertical.Bottom + Gap, rowDynamicRotation);
           _radioDynamic = rowDynamicRotation[1] as Toggle;
           _radioDynamic.StateChanged += new ButtonDelegate(_radioDynamic_StateChanged);
       }

        protected override void PushToConfig()
        {
            // Example: with dynamic not pressed and horizontal pressed, this gives lock true and
            // Horizontal; with neither horizontal nor dynamic pressed, the mode falls back to
            // Vertical.
            AppSettings.Instance.OrientationLock = !_radioDynamic.IsPressed;
            if (!_radioDynamic.IsPressed)
            {
                AppSettings.Instance.OrientationMode = _radioHorizontal.IsPressed ? Orientation.Horizontal : Orientation.Vertical;
            }
        }

        protected override void SaveData()
        {
            if (_isDirty)
            {
                // The activity is asked to reapply the lock only after a change since the last
                // Show; CommitChanges runs either way.
                NevoSmartActivity.Instance.UpdateOrientaionLock();
            }
            CommitChanges();
        }

        public override void RestoreFromPage(SettingsPageBase page)
        {
            // Copies the three pressed states from another instance of this page; any other page
            // type is ignored.
            OrientationSettingsPage other = page as OrientationSettingsPage;
            if(other != null)
            {
                _radioVertical.IsPressed = other._radioVertical.IsPressed;
                _radioHorizontal.IsPressed = other._radioHorizontal.IsPressed;
                _radioDynamic.IsPressed = other._radioDynamic.IsPressed;
            }
        }

        public override void Show()
        {
            base.Show();
            _radioVertical.IsPressed = false;
            _radioHorizontal.IsPressed = false;
            // Unlocked means dynamic. Otherwise exactly one of the two fixed rows is pressed
            // according to OrientationMode, and any mode other than Horizontal shows as Vertical.
            _radioDynamic.IsPressed = !AppSettings.Instance.OrientationLock;

            if (!_radioDynamic.IsPressed)
            {
                if (AppSettings.Instance.OrientationMode == Orientation.Horizontal)
                {
                    _radioHorizontal.IsPressed = true;
                }
                else
                {
                    _radioVertical.IsPressed = true;
                }
            }
            // Cleared last so the state loaded here starts clean, even if the toggles' handlers
            // ran while it was being set.
            _isDirty = false;
        }
        #endregion
    }
}
