/*
 * Provides the channel-guide filter drop-down. Three buttons for All, HD and Favorites are built
 * once in the constructor, each tagged with its ChannelFilter value, and are handed to the
 * MenuOptions base list. The filter and icon properties read the selected button's Tag back.
 * GetIcons maps a filter to a fresh pair of normal and highlighted theme images, and it is used
 * both when buttons are built and when callers ask for the current icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.EPG;
using FENTETRO.Nevo.Controls.EPG;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls.Menu
{
    public class ChanGuideMenuOptions : MenuOptions
    {
        #region Const
        private const int ItemWidth = 300;
        #endregion

        #region Properties
        /// <summary>
        /// Falls back to ChannelFilter.All when SelectedIndex is negative. Otherwise it casts the
        /// selected entry's Tag, which CreateButton sets to a ChannelFilter.
        /// </summary>
        public ChannelFilter CurrentFilter
        {
            get
            {
                ChannelFilter filter = ChannelFilter.All;

                if (this.SelectedIndex >= 0)
                {
                    filter = (ChannelFilter)this._list[this.SelectedIndex].Tag;
                }
                return filter;
            }
            // Scans the list in order and selects the first Button whose Tag equals the value; if
            // none matches, SelectedIndex is left as it was. Any exception during the scan, such
            // as a cast of a Tag that is not a filter, is written to the debug log and swallowed.
            set
            {
                try
                {
                    int index = 0;
                    foreach (Drawable d in this._list)
                    {
                        Button b = d as Button;
                        if (b != null && b.Tag != null && (ChannelFilter)b.Tag == value)
                        {
                            this.SelectedIndex = index;
                            break;
                        }
                        index++;
                    }
                }
                catch (Exception ex)
                {
                    Debug.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Each call returns a new Image from GetIcons. The result is null when nothing is selected
        /// or when the filter has no icon case.
        /// </summary>
        public Image CurrentIcon
        {
            get
            {
                Image icon = null;
                if (this.SelectedIndex >= 0)
                {
                    Button b = this._list[this.SelectedIndex] as Button;
                    Image highlighted;
                    GetIcons((ChannelFilter)b.Tag, out icon, out highlighted);
                }
                return icon;
            }
        }

        public Image CurrentIconHighlighted
        {
            get
            {
                Image icon = null;
                if (this.SelectedIndex >= 0)
                {
                    Button b = this._list[this.SelectedIndex] as Button;
                    ChannelFilter filter = (ChannelFilter)b.Tag;
                    Image normal, highlighted;
                    GetIcons(filter, out normal, out highlighted);
                    icon = highlighted;
                }
                return icon;
            }
        }
        #endregion

        #region Constructor
        public ChanGuideMenuOptions(NevoTheme theme)
            : base(theme)
        {
            this.Init(theme);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Two Text objects carry the same label so the selected face can have its own tint. Both
        /// ImageText faces are ItemWidth (300) by 48. The Tag assignment is what the filter and
        /// icon properties read back.
        /// </summary>
        private Button CreateButton(string label, ChannelFilter filter)
        {
            Image normal, selected;
            this.GetIcons(filter, out normal, out selected);
            Text t = new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar), label);
            Text sel = new Text(_theme.GetFontFor(NevoTheme.Elements.MenuBar), label);
            sel.Tint = NevoTheme.ItemSelectedBackgroundColor;
            Button retVal = new Button(
                new ImageText(normal, t, ItemWidth, 48),
                new ImageText(selected, sel, ItemWidth, 48), null, null);
            retVal.Tag = filter;
            return retVal;
        }

        private void GetIcons(ChannelFilter filter, out Image normal, out Image selected)
        {
            // A filter without a case below leaves both outputs null.
            normal = selected = null;
            switch (filter)
            {
                case ChannelFilter.All:
                    normal = new Image(base._theme[NevoTheme.Setup.channelfilter_all]);
                    selected = new Image(base._theme[NevoTheme.Setup.channelfilter_all_blue]);
                    break;
                case ChannelFilter.HD:
                    normal = new Image(base._theme[NevoTheme.Setup.channelfilter_hd]);
                    selected = new Image(base._theme[NevoTheme.Setup.channelfilter_hd_blue]);
                    break;
                case ChannelFilter.Favorites:
                    normal = new Image(base._theme[NevoTheme.Setup.channelfilter_favorite]);
                    selected = new Image(base._theme[NevoTheme.Setup.channelfilter_favorite_blue]);
                    break;
            }
        }

        /// <summary>
        /// The order of adding fixes the indices: All at 0, HD at 1, Favorites at 2.
        /// </summary>
        private void Init(NevoTheme theme)
        {
            List<Drawable> buts = new List<Drawable>();
            buts.Add(this.CreateButton(NevoResourceManager.GetString("Menu_AllChannels"), ChannelFilter.All));
            buts.Add(this.CreateButton(NevoResourceManager.GetString("Menu_HDChannels"), ChannelFilter.HD));
            buts.Add(this.CreateButton(NevoResourceManager.GetString("Menu_Favhannels"), ChannelFilter.Favorites));
            SetList(buts);
        }

        /// <summary>
        /// After the base shows or hides the drop-down, only the selected Button is marked pressed
        /// and every other Button is cleared. Requires SelectedIndex to be a valid index into
        /// _list.
        /// </summary>
        public override void ShowDropDown(bool show)
        {
            base.ShowDropDown(show);
            Button b = this._list[this.SelectedIndex] as Button;
            foreach (Drawable d in this._list)
            {
                Button item = d as Button;
                if (item != null)
                {
                    if (item == b)
                    {
                        b.IsPressed = true;
                    }
                    else
                    {
                        item.IsPressed = false;
                    }
                }
            }
        }
        #endregion
    }
}
