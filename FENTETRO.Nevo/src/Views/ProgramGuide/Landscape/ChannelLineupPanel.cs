/*
 * Builds a channel-lineup editor: a titled panel over a scrolling vertical list whose rows each
 * hold a checkbox, channel logo, favorite toggle, "number - name" text and an edit button.
 * SetChannels rebuilds the rows from a channel list and a GuideSettings, dropping adjacent
 * duplicates, applying stored filters and then the stored included-channel, number and favorite
 * choices, and GetSelectedChannels reads the user's choices back out. Filter changes reach the
 * rows either directly (the All filter) or through a private event every row subscribes to. Logo
 * updates arrive as a flag set by the resources event and are applied on the next Draw, under a
 * per-row lock. All rows share one channel-number dialog owned by the panel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Flow.Abstract;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.EPG.Model;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.EPG;
using FENTETRO.Nevo.Helpers;

namespace FENTETRO.Nevo.Views.ProgramGuide.Landscape
{
    /// <summary>
    /// Owns the list rows; callers fill it with SetChannels and collect results with
    /// GetSelectedChannels, and may listen to ChannelUnselected to learn when any row is unchecked.
    /// </summary>
    public class ChannelLineupPanel : Panel
    {
        private const int ChanLogoHeight = 35;
        private const int ChanLogoWidth = 90;
        private const int FavoriteIconSize = 30;
        private const int ItemHeight = 45;
        private const int Offset = 10;
        private const int VisibleServiceProviders = 8;

        private ListPanel _list;

        private NevoTheme _theme;
        public event EmptyDelegate ChannelUnselected;
        private EnterChannelDialog _editChanDialog;

        /// <summary>
        /// Raised by UpdateFilter for every filter except All; each ChanItem subscribes in its
        /// constructor and unsubscribes in Dispose, so disposed rows stop reacting.
        /// </summary>
        private event ChannelFilterChanged ChannelFilterChangedEvent;

        public ChannelLineupPanel(NevoTheme theme,Context context, int width, int height)
            : base(width, height)
        {
            _theme = theme;

            Text title = new Text(_theme.GetFont(14), NevoResourceManager.GetString("CustomizeChanLineup"));
            // Height left below the title for the list background.
            int remainingHeight = height - title.Bottom - Offset;

            this.Add(0, Offset, title);

            Image divider = new Image(_theme[NevoTheme.Setup.line_seperator]);

            Drawable bkg = _theme.CreateSelectListBackground(Width, remainingHeight);

            this.Add(0, title.Bottom + Offset, bkg);

            // The list is 20 wider than the panel; if the background is Width wide, dx below comes
            // out as -10, so the list is centered and overhangs each side by 10.
            _list = new ListPanel((int)(Width + 20), remainingHeight, Orientation.VERTICAL);
            _list.ClipControls = true;
            _list.AllowClipping = true;

            int dx = (bkg.Width - _list.Width) / 2;
            int dy = (bkg.Height - _list.Height) / 2;

            // A solid rectangle the exact size of the list, placed at the same spot just before
            // the list, filling the area behind the rows.
            Shape selectionShape = new Shape(_list.Width, _list.Height, ShapeType.RECTANGLE, NevoTheme.LandingItemBackgroundColor);
            this.Add(bkg.X + dx, bkg.Y + dy, selectionShape);

            this.Add(bkg.X + dx, bkg.Y + dy, _list);

            _list.Divider = divider;

            _list.AllowSorting = false;

            _list.ItemSize = new Size(_list.Width, ItemHeight);
            // One extra row is allowed so a partly visible row shows at the bottom; e.g. a
            // 400-high list with a 5-high divider gives 400 / 50 = 8, plus 1 = 9.
            int visibleItems = (_list.Height / (ItemHeight + divider.Height)) + 1;
            _list.FitVisibleItems(visibleItems);

            // The panel shrinks or grows to end exactly at the bottom of the list background.
            Height = bkg.Bottom;

            // A single dialog shared by all rows; SetChannels hands it to each row, and a row
            // whose dialog is null ignores its edit button.
            _editChanDialog = new EnterChannelDialog(theme);
        }

        /// <summary>
        /// Disposes each row before clearing, which also detaches the row from
        /// ChannelFilterChangedEvent.
        /// </summary>
        private void ClearList()
        {
            foreach (Drawable d in _list)
            {
                d.Dispose();
            }

            _list.Clear();
        }

        /// <summary>
        /// Favorites are collected independently of selection, but the row toggles keep any
        /// favorite row checked, so favorites normally form a subset of the selected channels.
        /// </summary>
        public void GetSelectedChannels(out List<TvChannel> channels, out List<string> favorites)
        {
            channels = new List<TvChannel>();
            favorites = new List<string>();

            foreach (ChanItem item in _list)
            {
                if (item.IsSelected)
                {
                    channels.Add(item.Channel);
                }

                if (item.IsFavorite)
                {
                    favorites.Add(item.Channel.ChannelFavoriteName);
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from scratch; guideSettings must not be null, while its Favorites,
        /// Filters, IncludedChannels and ChannelNumbers may each be null.
        /// </summary>
        public void SetChannels(List<TvChannel> channels, GuideResources resources, GuideSettings guideSettings)
        {
            ClearList();

            if (channels != null)
            {
                ChanItem lastItem = null;

                foreach (TvChannel chan in channels)
                {
                    
                    // Each row starts unchecked, with its favorite state taken from the stored
                    // favorite names.
                    ChanItem item = new ChanItem(_theme, this, resources, chan, false, guideSettings.Favorites != null && guideSettings.Favorites.Contains(chan.ChannelFavoriteName), _list.ItemSize.Width, _list.ItemSize.Height);

                    if (lastItem != null) 
                    {
                        //The channel lineup sometimes has duplicate channels. Keep only the last one.
                        if (String.Compare(lastItem.Channel.Channel, item.Channel.Channel) == 0)
                        {
                            // Only the immediately preceding row is compared, so only adjacent
                            // duplicates collapse; e.g. channels "5", "5", "7" leave the second
                            // "5" and "7", while "5", "7", "5" keep all three.
                            lastItem.ChannelSelected-=new BoolDelegate(item_ChannelSelected);
                            lastItem.CanHandleEvents = false;
                            lastItem.EditChanDialog = null;
                            _list.Remove(lastItem);
                        }
                    }

                     _list.Add(item);
                    item.CanHandleEvents = true;
                    item.EditChanDialog = this._editChanDialog;
                    item.ChannelSelected += new BoolDelegate(item_ChannelSelected);

                    lastItem = item;

                }

                // Stored filters are replayed in order with selected set to true, so each one
                // checks every row it matches (All checks every row).
                if (guideSettings.Filters != null)
                {
                    foreach (uint filter in guideSettings.Filters)
	                {
                        UpdateFilter((ChannelFilterTypes)filter, true);
	                }
                }

                // Included channels then override the filter results row by row, so with a
                // non-empty list any row not named in it ends up unchecked whatever the filters
                // did.
                if (guideSettings.IncludedChannels != null && guideSettings.IncludedChannels.Count > 0)
                {
                    // n counts every row position, excluded rows too, so ChannelNumbers is indexed
                    // by list position; e.g. if the third row is included it takes
                    // ChannelNumbers[2].
                    int n = 0;
                    foreach (ChanItem item in _list)
                    {
                        if (item != null)
                        {
                            if (!guideSettings.IncludedChannels.Contains(item.Channel.ChannelFavoriteName))
                            {
                                // An excluded row also loses its favorite mark, keeping favorites
                                // within the selection.
                                item.IsSelected = false;
                                item.IsFavorite = false;
                            }
                            else
                            {
                                item.IsSelected = true;
                                if (guideSettings.ChannelNumbers != null && n < guideSettings.ChannelNumbers.Count)
                                {
                                    item.Channel.DisplayChannel = guideSettings.ChannelNumbers[n];
                                }
                                if (guideSettings.Favorites!= null && guideSettings.Favorites.Contains(item.Channel.ChannelFavoriteName))
                                {
                                    item.IsFavorite = true;
                                }
                                else
                                {
                                    item.IsFavorite = false;
                                }

                                // Refreshes the row text, which may now show a number taken from
                                // ChannelNumbers.
                                item.Update();
                            }
                        }
                        n++;
                    }
                }
            }
        }

        /// <summary>
        /// Only unchecking is forwarded; checking a row raises nothing.
        /// </summary>
        private void item_ChannelSelected(bool selected)
        {
            if (!selected && ChannelUnselected != null)
            {
                ChannelUnselected();
            }
        }
        
        /// <summary>
        /// All is handled here by setting every row directly behind a waiting dialog; any other
        /// filter is broadcast so each row decides from its own channel. Exceptions are logged and
        /// not rethrown.
        /// </summary>
        public void UpdateFilter(ChannelFilterTypes filter, bool selected)
        {
            try
            {
                Debug.DebugWriteLine("====== UpdateFilter....");
                if (filter == ChannelFilterTypes.All)
                {
                    NevoSmart.ShowWaitingDialog(true);
                    foreach (ChanItem item in _list)
                    {
                        item.IsSelected = selected;
                    }
                    NevoSmart.ShowWaitingDialog(false);
                }
                else
                {
                    if (ChannelFilterChangedEvent != null)
                    {
                        ChannelFilterChangedEvent(filter, selected);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
            finally
            {
                Debug.DebugWriteLine("====== UpdateFilter done");
            }
        }

        /// <summary>
        /// One list row; IsSelected and IsFavorite are views of its two toggles, and the toggle
        /// handlers keep every favorite row checked.
        /// </summary>
        private class ChanItem : Panel
        {
            private const int ItemOffset = 5;

            private Drawable _chanIcon;

            private TvChannel _channel;
            private ChannelLineupPanel _chanParent;
            private Toggle _checkbox, _favorite, _editChannel;
            private Text _ChanInfo;
            private Boolean _logoIsReady;
            private GuideResources _resources;
            private NevoTheme _theme;
            /// <summary>
            /// Set by SetChannels to the panel's shared dialog, and cleared on a duplicate row that
            /// is removed.
            /// </summary>
            public EnterChannelDialog EditChanDialog;
            public event BoolDelegate ChannelSelected;
            /// <summary>
            /// Guards the swap of _chanIcon in LoadChannelLogo against the base Draw of the same
            /// row.
            /// </summary>
            private object _objLock = new object();

            public ChanItem(NevoTheme theme, ChannelLineupPanel parent, GuideResources resources, TvChannel channel, Boolean selected, Boolean favorite, int width, int height)
                : base(width, height)
            {
                _chanParent = parent;

                // Lets UpdateFilter reach this row for filters other than All.
                parent.ChannelFilterChangedEvent += new ChannelFilterChanged(parent_ChannelFilterChangedEvent);

                _theme = theme;

                _resources = resources;
                // The event handler only sets a flag; the logo itself is rebuilt later in Draw.
                _resources.ChannelLogosLoaded += new EmptyDelegate(ChannelLogoLoaded);

                _channel = channel;

                _checkbox = theme.CreateCheckboxToggle(null);

                _checkbox.StateChanged += new ButtonDelegate(OnCheckboxStateChanged);

                // Each child is centered vertically by aligning its own center with the row's
                // center.
                this.Add(Offset, CenterY - _checkbox.CenterY, _checkbox);

                _chanIcon = ChannelUIHelper.GetChannelLogo(channel.DisplayName, channel.SourceId, resources, theme.GetFont(12), Color.White, ChanLogoWidth, ChanLogoHeight);

                this.Add(_checkbox.Right + ItemOffset, CenterY - _chanIcon.CenterY, _chanIcon);

                Image inactive = new Image(theme[NevoTheme.Setup.fav]);
                Image active = new Image(theme[NevoTheme.Setup.favon]);

                inactive.Width = inactive.Height = active.Width = active.Height = FavoriteIconSize;

                _favorite = new Toggle(inactive, active, null, null);
                _favorite.IsPressed = favorite;

                _favorite.StateChanged += new ButtonDelegate(OnFavoriteStateChanged);

                this.Add(_chanIcon.Right + ItemOffset, CenterY - _favorite.CenterY, _favorite);

                _ChanInfo = new Text(theme.GetFont(14), String.Format("{0} - {1}", channel.DisplayChannel, channel.DisplayName));
                this.Add(_favorite.Right + Offset, CenterY - _ChanInfo.CenterY, _ChanInfo);

                inactive = new Image(theme[NevoTheme.Icons.editiconedit]);
                active = new Image(theme[NevoTheme.Icons.editiconedit]);

                inactive.Width = inactive.Height = active.Width = active.Height = 42;
                active.Tint = NevoTheme.ItemSelectedBackgroundColor;
                _editChannel = new Toggle(inactive, active,null, null);
                _editChannel.StateChanged += new ButtonDelegate(_editChannel_StateChanged);

                // The edit button is anchored 25 from the row's right edge rather than placed
                // after the text.
                this.Add(this.Width - 25 - _editChannel.Width, CenterY - _editChannel.CenterY, _editChannel);
            }

            /// <summary>
            /// Opens the shared dialog preset with this row's current number; the result is applied
            /// in HandleEditChannelDialogClosed.
            /// </summary>
            private void _editChannel_StateChanged(Button sender)
            {
                if (EditChanDialog != null)
                {
                    EditChanDialog.ChannelNumer = this._channel.DisplayChannel;
                    NevoSmart.Instance.ActiveView.ShowPopup(EditChanDialog, new PopupDelegate(HandleEditChannelDialogClosed));
                }
            }

            public TvChannel Channel
            {
                get
                {
                    return _channel;
                }
            }

            public bool IsFavorite
            {
                get
                {
                    return _favorite.IsPressed;
                }

                set
                {
                    _favorite.IsPressed = value;
                }
            }

            public bool IsSelected
            {
                get
                {
                    return _checkbox.IsPressed;
                }

                set
                {
                    _checkbox.IsPressed = value;
                }
            }

            private void ChannelLogoLoaded()
            {
                _logoIsReady = true;
            }

            /// <summary>
            /// Builds a fresh logo drawable and puts it at the old icon's position before removing
            /// the old one; a null result keeps the old icon.
            /// </summary>
            private void LoadChannelLogo()
            {
                if (_resources != null)
                {
                    Drawable logo = ChannelUIHelper.GetChannelLogo(_channel.DisplayName, _channel.SourceId, _resources, _theme.GetFont(12), Color.White, ChanLogoWidth, ChanLogoHeight);

                    lock (_objLock)
                    {
                        if (logo != null)
                        {
                            this.Add(_chanIcon.X, _chanIcon.Y, logo);
                            Remove(_chanIcon);
                            _chanIcon = logo;
                        }
                    }
                }
            }

            /// <summary>
            /// Unchecking a row clears its favorite first, then listeners are told the new checked
            /// state.
            /// </summary>
            private void OnCheckboxStateChanged(Button sender)
            {
                if (_checkbox.IsPressed == false && _favorite.IsPressed)
                {
                    _favorite.IsPressed = false;
                }

                if (ChannelSelected != null)
                {
                    ChannelSelected(_checkbox.IsPressed);
                }
            }

            /// <summary>
            /// Marking a favorite checks the row, the other half of the favorite-implies-selected
            /// rule.
            /// </summary>
            private void OnFavoriteStateChanged(Button sender)
            {
                if (_favorite.IsPressed && _checkbox.IsPressed == false)
                {
                    _checkbox.IsPressed = true;
                }
            }

            /// <summary>
            /// Sets the checkbox only for rows whose channel matches the filter; other rows keep
            /// their state.
            /// </summary>
            void parent_ChannelFilterChangedEvent(ChannelFilterTypes filter, bool selected)
            {
                if (_channel.CheckFilter(filter))
                {
                    _checkbox.IsPressed = selected;
                }
            }

            /// <summary>
            /// On OK the new number is stored on the channel and shown; in every case the edit
            /// toggle is released so it can be pressed again.
            /// </summary>
            private void HandleEditChannelDialogClosed(Popup p)
            {
                if (p.DialogResult == PopupResult.OK)
                {
                    _channel.DisplayChannel = EditChanDialog.ChannelNumer;
                    _ChanInfo.Value = String.Format("{0} - {1}", _channel.DisplayChannel, _channel.DisplayName);
                }

                _editChannel.IsPressed = false;
            }

            public void Update()
            {
                _ChanInfo.Value = String.Format("{0} - {1}", _channel.DisplayChannel, _channel.DisplayName);
            }

            public override void Dispose()
            {
                base.Dispose();

                // Detaches from the parent's filter event so cleared rows no longer react to
                // UpdateFilter.
                _chanParent.ChannelFilterChangedEvent -=  new ChannelFilterChanged(parent_ChannelFilterChangedEvent);
            }

            /// <summary>
            /// Applies a pending logo reload on the drawing path, clearing the flag afterwards,
            /// then draws under the same lock used for the icon swap.
            /// </summary>
            public override bool Draw(int deltaMs)
            {
                bool redraw = false;

                if (_logoIsReady)
                {
                    LoadChannelLogo();

                    _logoIsReady = false;
                }

                lock (_objLock)
                {
                    redraw = base.Draw(deltaMs);
                }

                return redraw;
            }
        }
    }
}
