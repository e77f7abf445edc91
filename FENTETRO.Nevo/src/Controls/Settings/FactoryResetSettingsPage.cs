/*
 * Settings page with a factory-reset warning and two buttons. Cancel simply returns with GoBack,
 * while Reset returns and then raises FactoryResetSelected so a subscriber can carry out the
 * reset. The page holds no setting values, so its config, save and restore overrides do nothing.
 */
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Config;


namespace FENTETRO.Nevo.Controls.Settings
{
    public class FactoryResetSettingsPage : SettingsPageBase
    {
        const int ButtonGap = 40;
        const int TopOffset = 10;

        #region Private Members
        #endregion

        #region Controls
        #endregion

        #region Constructor

        public FactoryResetSettingsPage(Drawable parent, Configuration config, ThemeManager themes, string title) : base(parent, config, themes, title, SettingsPageIndex.Reset )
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


        private void OnCancelClicked(Button sender)
        {
            GoBack();
        }

        private void OnResetClicked(Button sender)
        {

            // Without a subscriber, the Reset button does nothing, not even navigating back.
            if (FactoryResetSelected != null)
            {
                // clamp the setting page back, so the next time when user visit 
                // it will be the default state
                GoBack();

                FactoryResetSelected();

            }

        }

        protected override void CreateBody()
        {
            // create a text upside
            int w = this.Width - 50;
            Text warningText = new com.fentetro.nevo.render.Text(this._themes.AppTheme.GetFont(12), NevoResourceManager.GetString("msg_FactoryReset"), w);
            Panel textPanel = new Panel(this.Width, 150);
            textPanel.Add(textPanel.CenterX - w / 2, TopOffset, warningText);
            this.Add(0, TopOffset, textPanel);


            Button bt = _themes.AppTheme.CreateRedPopupButton(200, NevoResourceManager.GetString("txt_ResetSettings"), this._themes.AppTheme.GetFont(14));
            bt.Clicked += OnResetClicked;
            Button bt1 = _themes.AppTheme.CreatePopupButton(NevoTheme.ImageResource.pop_cancelup_lt, NevoTheme.ImageResource.pop_canceldown_lt, 200, NevoResourceManager.GetString("Bt_Cancel"), this._themes.AppTheme.GetFont(14));
            bt1.Clicked += OnCancelClicked;

            Panel btPanel = new Panel(this.Width, bt.Height);
            // Reset lines up with the warning text's left edge, and Cancel is inset by the same
            // distance from the right edge.
            btPanel.Add(warningText.X, 0, bt);
            btPanel.Add(btPanel.Width - warningText.X - bt1.Width, 0, bt1);
            // The button row sits 150 pixels below the bottom of the text panel.
            Add(0, textPanel.Bottom + 150, btPanel);



        }

        public event EmptyDelegate FactoryResetSelected;

        protected override void PushToConfig()
        {
            
        }
        protected override void SaveData()
        {
            
        }
        public override void RestoreFromPage(SettingsPageBase page)
        {
            
        }
        #endregion
    }
}
