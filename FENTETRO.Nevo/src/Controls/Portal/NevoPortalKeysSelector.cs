/*
 * Draws the portal picture and lets the user pick a key group by tapping it. Taps are resolved
 * against a colour mask image read from the app assets. The pixel under the touch is compared with
 * four colour fields, and a match selects Power, Volume, Channel or Transport. A change shows that
 * group's highlight overlay through UpdateKeyGroupState and raises KeyGroupSelected. Setting
 * SelectedKeyGroup from code updates the overlay but raises no event.
 */
using System;
using com.fentetro.nevo.render;
using System.Drawing;
using Android.Content;
using System.IO;
using System.Collections.Generic;
using FENTETRO.NevoCommon.Diagnostic;

namespace FENTETRO.Nevo.Controls.Portal
{
    public class NevoPortalKeysSelector : Panel
    {
        /// <summary>
        /// Packed ARGB values with full alpha, compared directly with the pixel values copied from
        /// the mask bitmap. Each group's area in the mask must use exactly its colour.
        /// </summary>
        public int PortalChannelKeyColor = Color.FromArgb(0x00, 0xff, 0x00).ToArgb();
        public int PortalPowerKeyColor = Color.FromArgb(0xff, 0x00, 0x00).ToArgb();
        public int PortalTransportKeyColor = Color.FromArgb(0xff, 0xff, 0x00).ToArgb();
        public int PortalVolumeKeyColor = Color.FromArgb(0x00, 0x00, 0xff).ToArgb();

        public delegate void PortalKeyGroupSelected(NevoPortalKeyGroup keyGroup);

        /// <summary>
        /// The panel is 272 by 272, and the overlay positions below are offsets inside it.
        /// </summary>
        private const int PortalKeysSize = 272;

        private Point ChannelKeysPosition = new Point(121, 50);

        private Drawable _background;
        private Drawable _channelKeys;
        private Drawable _currentKeyGroup;
        private int _imageHeight;
        private int _imageWidth;
        /// <summary>
        /// Mask pixels indexed as [x][y], one array per column. The field stays null when loading
        /// fails before the array is created.
        /// </summary>
        private int[][] _maskMaps;
        private Point PowerKeysPosition = new Point(80, 80);
        private Drawable _powerKey;
        private NevoPortalKeyGroup _selectedKeyGroup;
        private Point TransportKeysPosition = new Point(50, 20);
        private Drawable _transportKeys;
        private Point VolumeKeysPosition = new Point(19, 50);
        private Drawable _volumeKeys;

        public NevoPortalKeysSelector(NevoTheme theme)
            : base(PortalKeysSize, PortalKeysSize)
        {
            this._background = new Image(theme[NevoTheme.ImagePortal.edit_portal]);
            GetMaskMap();
            this._transportKeys = new Image(theme[NevoTheme.ImagePortal.edit_play]);
            this._volumeKeys = new Image(theme[NevoTheme.ImagePortal.edit_volume]);
            this._channelKeys = new Image(theme[NevoTheme.ImagePortal.edit_channel]);
            this._powerKey = new Image(theme[NevoTheme.ImagePortal.edit_power]);

            this.Add(0, 0, this._background);
            this.Add(TransportKeysPosition.X, TransportKeysPosition.Y, this._transportKeys);
            this.Add(VolumeKeysPosition.X, VolumeKeysPosition.Y, this._volumeKeys);
            this.Add(PowerKeysPosition.X, PowerKeysPosition.Y, this._powerKey);
            this.Add(ChannelKeysPosition.X, ChannelKeysPosition.Y, this._channelKeys);

            // All four overlays start hidden, so only the background shows until a group is
            // chosen.
            this._transportKeys.Visible = this._volumeKeys.Visible = this._channelKeys.Visible = this._powerKey.Visible = false;
        }

        public NevoPortalKeyGroup SelectedKeyGroup
        {
            get
            {
                return this._selectedKeyGroup;
            }
            set
            {
                this._selectedKeyGroup = value;
                this.UpdateKeyGroupState();
            }
        }

        public event PortalKeyGroupSelected KeyGroupSelected;

        /// <summary>
        /// Hides the previous overlay before showing the one for _selectedKeyGroup. A value without
        /// a case leaves no overlay visible.
        /// </summary>
        private void UpdateKeyGroupState()
        {
            if (this._currentKeyGroup != null)
            {
                this._currentKeyGroup.Visible = false;
                this._currentKeyGroup = null;
            }
            switch (this._selectedKeyGroup)
            {
                case NevoPortalKeyGroup.Power:
                    this._currentKeyGroup = this._powerKey;
                    break;
                case NevoPortalKeyGroup.Volume:
                    this._currentKeyGroup = this._volumeKeys;
                    break;
                case NevoPortalKeyGroup.Channel:
                    this._currentKeyGroup = this._channelKeys;
                    break;
                case NevoPortalKeyGroup.Transport:
                    this._currentKeyGroup = this._transportKeys;
                    break;
            }
            if (this._currentKeyGroup != null)
            {
                this._currentKeyGroup.Visible = true;
            }
        }

        /// <summary>
        /// Copies every pixel of the mask asset into _maskMaps, writing each distinct colour once
        /// to the debug log as eight hex digits, and then disposes the bitmap. Any failure is
        /// logged and swallowed. If the mask was never built, every tap reads as colour 0.
        /// </summary>
        private void GetMaskMap()
        {
            try
            {
                var assetManager = NevoSmartActivity.Instance.Assets;
                string filePath = "Images/edit_portal_color.png";
                using (Stream imgStream = assetManager.Open(filePath))
                {
                    Android.Graphics.Bitmap bitmap = Android.Graphics.BitmapFactory.DecodeStream(imgStream);
                    this._imageWidth = bitmap.Width;
                    this._imageHeight = bitmap.Height;
                    this._maskMaps = new int[this._imageWidth][];
                    List<int> color = new List<int>();
                    for (int x = 0; x < this._imageWidth; x++)
                    {
                        this._maskMaps[x] = new int[this._imageHeight];
                        for (int y = 0; y < this._imageHeight; y++)
                        {
                            this._maskMaps[x][y] = bitmap.GetPixel(x, y);
                            if (!color.Contains(this._maskMaps[x][y]))
                            {
                                color.Add(this._maskMaps[x][y]);
                                Debug.DebugWriteLine(this._maskMaps[x][y].ToString("X8"));
                            }
                        }
                    }
                    bitmap.Dispose();
                    bitmap = null;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine("GetMaskMap: " + e.ToString());
            }
        }

        /// <summary>
        /// Returns 0 when there is no mask or x is not below the column count. It also returns 0
        /// when the lookup throws, as for a negative x or a y past the column height. None of the
        /// four key colours equals 0 because each has full alpha, so such taps select nothing.
        /// </summary>
        private int FindColorAt(int x, int y)
        {
            try
            {
                if (this._maskMaps != null)
                {
                    if(this._maskMaps.Length>x)
                        return this._maskMaps[x][y];
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }
            return 0;
        }

        /// <summary>
        /// Touch coordinates are used directly as mask pixel indices. A colour matching no group
        /// leaves the selection as it was. Only a real change updates the overlay and raises
        /// KeyGroupSelected, so tapping the current group again does nothing. The method always
        /// returns true, so the touch is consumed.
        /// </summary>
        public override bool HandleDown(int x, int y)
        {
            try
            {
                int color = this.FindColorAt(x, y);
                NevoPortalKeyGroup prev = this._selectedKeyGroup;

                if (color == PortalVolumeKeyColor)
                {
                    this._selectedKeyGroup = NevoPortalKeyGroup.Volume;
                }
                else if (color == PortalTransportKeyColor)
                {
                    this._selectedKeyGroup = NevoPortalKeyGroup.Transport;
                }
                else if (color == PortalChannelKeyColor)
                {
                    this._selectedKeyGroup = NevoPortalKeyGroup.Channel;
                }
                else if (color == PortalPowerKeyColor)
                {
                    this._selectedKeyGroup = NevoPortalKeyGroup.Power;
                }

                if (prev != this._selectedKeyGroup)
                {
                    this.UpdateKeyGroupState();
                    if (this.KeyGroupSelected != null)
                    {
                        this.KeyGroupSelected(this._selectedKeyGroup);
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }
            return true;
        }

        public override bool HandleUp(int x, int y)
        {
            return base.HandleUp(x, y);
        }

        
    }
}
