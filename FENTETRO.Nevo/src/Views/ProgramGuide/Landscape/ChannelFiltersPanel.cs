/*
 * Builds a vertical list of labelled switches, one per channel filter, below a caption, and
 * reports each toggle through ChannelFilterChangedEvent. SetFilters creates one switch per
 * dictionary entry and then appends a select-all switch tagged ALL. Every switch keeps its filter
 * type in Tag, and GetFilters, UpdateFilter and the change handler read it back from there. The
 * select-all switch pushes its state to every switch, and turning any other switch off clears
 * select-all.
 */
using System.Collections.Generic;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Controls;
using FENTETRO.Services.EPG.Model;

namespace FENTETRO.Nevo.Views.ProgramGuide.Landscape
{
    /// <summary>
    /// Channel filter switches
    /// </summary>
    public class ChannelFiltersPanel : Panel
    {
        const int RowGapHeight = 10;

        Dictionary<ChannelFilterTypes, bool> _data;
        NevoTheme _theme;
        LabelSwitch _switchSelectAll;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="theme"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public ChannelFiltersPanel(NevoTheme theme, int width = 250, int height = 500)
            : base(width, height)
        {
            _theme = theme;

            // The caption is added first, so CreateFilterItem always finds a previous control to
            // stack under, even for the first switch.
            Text t = new Text(_theme.GetFont(14), NevoResourceManager.GetString("GuideFiltersCaption"));
            Add(15, RowGapHeight, t);
        }

        public ChannelFiltersPanel(NevoTheme theme, Dictionary<ChannelFilterTypes, bool> data, int width = 250, int height = 500)
            : this(theme, width, height)
        {
            SetFilters(data);
        }

        private LabelSwitch CreateFilterItem(ChannelFilterTypes filterName, bool isOn)
        {
            // Each new row sits RowGapHeight (10) pixels below the last added control and shares
            // its X, so rows stack in the order they are created; a previous control ending at
            // Bottom 40 puts the next switch at y 50.
            int y = _controls[Count - 1].Bottom + RowGapHeight;
            int x = _controls[Count - 1].X;

            string caption = string.Empty;

            // A filter type with no case here gets an empty caption.
            switch (filterName)
            { 
                case ChannelFilterTypes.BASIC:
                    caption = NevoResourceManager.GetString("ChanGuideFilter_Basic");
                    break;
                case ChannelFilterTypes.HDTV:
                    caption = NevoResourceManager.GetString("ChanGuideFilter_HD");
                    break;
                case ChannelFilterTypes.PREMIUM:
                    caption = NevoResourceManager.GetString("ChanGuideFilter_Premium");
                    break;
                case ChannelFilterTypes.PPV:
                    caption = NevoResourceManager.GetString("ChanGuideFilter_PPV");
                    break;
                case ChannelFilterTypes.ADULT:
                    caption = NevoResourceManager.GetString("ChanGuideFilter_Adult");
                    break;
                case ChannelFilterTypes.ALL:
                    caption = NevoResourceManager.GetString("ChanGuideFilter_SelectAll");
                    break;
                case ChannelFilterTypes.MyChannels:
                    caption = NevoResourceManager.GetString("ChanGuideFilter_MyChannels");
                    break;
                case ChannelFilterTypes.Favorites:
                    caption = NevoResourceManager.GetString("ChanGuideFilter_Favorites");
                    break;
            }
            Text t = new Text(_theme.GetFont(14), caption);
            LabelSwitch swch = new LabelSwitch(_theme, t, isOn, Width - RowGapHeight);
            swch.Tag = filterName;
            swch.SwitchStateChanged += swch_SwitchStateChanged;

            Add(x, y, swch);

            return swch;
        }

        void swch_SwitchStateChanged(Drawable sender, bool b)
        {
            LabelSwitch swch = sender as LabelSwitch;

            // Listeners hear of the change first, with the filter type from Tag and the new state,
            // before the cascade below changes any other switch.
            if(ChannelFilterChangedEvent != null)
                ChannelFilterChangedEvent((ChannelFilterTypes)swch.Tag, b);

            // Select-all sets NewState on every switch, itself included, to its own state. Any
            // other switch turning off sets select-all's NewState to false, and turning one on
            // leaves select-all as it is.
            if(sender == _switchSelectAll)
            { 
                foreach (Drawable item in this)
                {
                    if (item is LabelSwitch)
                        ((LabelSwitch)item).NewState = b;
                }
            }
            else if (!b)
            {
                _switchSelectAll.NewState = false;
            }
        }

        /// <summary>
        /// Get current filter state
        /// </summary>
        /// <returns>Filters and its states</returns>
        public Dictionary<ChannelFilterTypes, bool> GetFilters()
        {
            // The select-all switch is included under ALL. Dictionary.Add throws ArgumentException
            // on a duplicate key, so no two switches may share a tag, and data given to SetFilters
            // must not contain ALL.
            Dictionary<ChannelFilterTypes, bool> result = new Dictionary<ChannelFilterTypes, bool>();

            foreach (Drawable item in this)
            {
                if (item is LabelSwitch)
                    result.Add((ChannelFilterTypes)item.Tag, ((LabelSwitch)item).IsOn);
            }
            return result;
        }

        public void ResetFilters()
        {
            foreach (Drawable item in this)
            {
                if (item is LabelSwitch)
                    ((LabelSwitch)item).IsOn = false;
            }
        }

        /// <summary>
        /// Set filters state
        /// </summary>
        /// <param name="data"></param>
        public void SetFilters(Dictionary<ChannelFilterTypes, bool> data)
        { 
            // The dictionary's enumeration order decides the row order; select-all is always
            // created last, so it is the bottom row.
            _data = data;
                
            foreach (var item in _data)
            {
                CreateFilterItem(item.Key, item.Value);
            }

            _switchSelectAll = CreateFilterItem(ChannelFilterTypes.ALL, false);
        }

        public void UpdateFilter(uint filters, bool selected)
        {
            foreach (Drawable item in this)
            {
                LabelSwitch sw = item as LabelSwitch;
                if (sw != null)
                {
                    // Tag values are treated as bit flags, and a switch is set when all of its
                    // bits are in filters. With filters = A | B, switches tagged A, B or A | B
                    // change and one tagged C does not; a tag whose value is 0 always matches.
                    var f = (uint)(ChannelFilterTypes)item.Tag;
                    if ((f & filters) == f)
                        sw.IsOn = selected;
                }
            }
        }

        /// <summary>
        /// Channel filter changes event
        /// </summary>
        public event ChannelFilterChanged ChannelFilterChangedEvent;

        public void ChannelUnselected()
        {
            // Clears only the select-all switch; the other switches keep their states.
            _switchSelectAll.NewState = false;
        }
    }
}
