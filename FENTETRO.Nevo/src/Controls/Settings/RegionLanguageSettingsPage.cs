/*
 * Settings page with one drop-down listing the descriptions of every Regions value; a selected
 * label is turned back into the enum through its description. Show selects the entry matching the
 * configured region. SaveData marks the page dirty when the choice differs from the stored region
 * before committing, and PushToConfig writes the choice into the configuration.
 */
using System.Linq;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Abstract;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Enums;

namespace FENTETRO.Nevo.Controls.Settings
{
    public class RegionLanguageSettingsPage : SettingsPageBase
    {
        #region Private Members
        private Panel _regionInputRow;
        #endregion
        #region Controls

        private ComboDropDown RegionSelector
        {
            get
            {
                // The combo is the second child of the row built by CreateBodyDropDownRow.
                return _regionInputRow[1] as ComboDropDown;
            }
        }
        
        #endregion

        #region Constructor
        public RegionLanguageSettingsPage(Drawable parent, Configuration config, ThemeManager themes, string title) : base(parent, config, themes, title, SettingsPageIndex.RegionLanguage)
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
        
        protected override void CreateBody()
        {
            // determine the region combo dataSource by enum
            var regions = EnumEx.GetDescriptions(typeof(Regions));
            _regionInputRow = CreateBodyDropDownRow(NevoResourceManager.GetString("txt_RegionLabel"), regions, EnumEx.GetDescription(_configSettings.Region), false);

            // Example: a 45-pixel row with the 5-pixel margin gives a pad of 50, so the row's top
            // sits 25 pixels above the page centre.
            int pad = _regionInputRow.Height + RowsVerticalMargin;
            this.Add(0, base.CenterY - pad / 2, _regionInputRow);

        }

        public Regions SelectedRegion
        {
            get
            {
                // An out-of-range index falls back to the region already stored in the
                // configuration.
                if(RegionSelector.SelectedIndex  > -1 && 
                   RegionSelector.SelectedIndex < RegionSelector.Count)
                return EnumEx.GetValueFromDescription<Regions>((RegionSelector[RegionSelector.SelectedIndex] as Button).Label);
                return _configSettings.Region;
            }
        }



        protected override void PushToConfig()
        {
            _configSettings.Region = EnumEx.GetValueFromDescription<Regions>((RegionSelector[RegionSelector.SelectedIndex] as Button).Label);
        }

        protected override void SaveData()
        {
            // Once dirty, the page stays dirty; only a clean page compares the selection with the
            // stored region.
            if(!_isDirty)
            _isDirty = _configSettings.Region != EnumEx.GetValueFromDescription<Regions>((RegionSelector[RegionSelector.SelectedIndex] as Button).Label);
            CommitChanges();

        }


        public override void RestoreFromPage(SettingsPageBase page)
        {
            RegionLanguageSettingsPage other = page as RegionLanguageSettingsPage;
            if (other != null)
            {
                RegionSelector.SelectedIndex = other.RegionSelector.SelectedIndex;
            }
        }

        public override void Show()
        {
            base.Show();
            // Picks the first entry whose label maps to the configured region; if none matches,
            // the previous selection remains.
            for(int i=0;i<RegionSelector.Count;i++)
            {
                if(EnumEx.GetValueFromDescription<Regions>((RegionSelector[i] as Button).Label) == _configSettings.Region)
                {
                    RegionSelector.SelectedIndex = i;
                    return;
                }
            }
                
        }
        #endregion
    }
}
