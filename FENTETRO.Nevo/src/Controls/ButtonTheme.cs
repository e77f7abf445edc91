/*
 * Maps button graphics named by the nested enums onto textures of one atlas and builds themed
 * controls from them. The indexer turns an enum value into a texture index, shifting it by the
 * theme's _offset and a per-enum constant. Every Create method and image lookup goes through that
 * indexer. PrepareButtonFields then chooses whether a remote button shows its icon or its label.
 * Symbols marked BlackWhite are tinted with the font colour passed to the constructor; Colored
 * ones are left untinted.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.KeyEdit;
using FENTETRO.Nevo.Controls.Menu;

using com.fentetro.nevo.render;

#endregion

namespace FENTETRO.Nevo.Controls
{
	public class ButtonTheme : Theme
	{
		/// <summary>
		/// Up/down image pair for a button page; IsEmpty is true when either image is missing, as
		/// when GetButtonPageImages finds no matching names.
		/// </summary>
		public struct ButtonPageImages
		{
			public Image Down;
			public Image Up;
			public bool IsEmpty
			{
				get { return Up == null || Down == null; }
			}
		}

        public const int IconsIndexOffset = 89;
        public const int ResourcesIndexOffset = 24;
        public const int SymbolIndexOffset = 56;
		protected const string BLACKWHITE = "BlackWhite";
		protected const string COLORED = "Colored";
		protected Color _fontColor;

		public ButtonTheme(string name, TextureAtlas atlas, int offset, Color fontColor)
			:base(name, atlas, offset)
		{
			_fontColor = fontColor;
		}

        /// <summary>
        /// Builds a new list on each call holding all 33 Symbol members in declaration order, so
        /// callers may change it freely.
        /// </summary>
        public ICollection<Symbol> CommandPanelButtonIcons
        {
            get
            {
                return new List<Symbol>
                {
                    Symbol.yellow, Symbol.blue, Symbol.red, Symbol.green, Symbol.rec,
                    Symbol.chdown, Symbol.chup, Symbol.eject, Symbol.fastforward, Symbol.input,
                    Symbol.instantreplay, Symbol.last, Symbol.mute, Symbol.navdown, Symbol.navright,
                    Symbol.navup, Symbol.nevleft, Symbol.pause, Symbol.play, Symbol.playpause,
                    Symbol.power, Symbol.quickskip, Symbol.rewind, Symbol.search, Symbol.skipback,
                    Symbol.skipforward, Symbol.stepforward, Symbol.stepreverse, Symbol.stop, Symbol.voldown,
                    Symbol.volup, Symbol.thumbsup, Symbol.thumbsdown
                };
            }
        }

        public Color FontColor
        {
            get { return _fontColor; }
        }

        #region Button enumerations

        /// <summary>
        /// IsBlackWhite reads each member's Description: BlackWhite symbols get the font colour as
        /// tint, and Colored ones keep their own colours.
        /// </summary>
        [ObfuscationAttribute(Exclude = true)]
		public enum Symbol
		{
			[Description(COLORED)]yellow = 0, 
			[Description(COLORED)]blue, 
			[Description(COLORED)]red, 
			[Description(COLORED)]green,
			[Description(COLORED)]rec,
			[Description(BLACKWHITE)]chdown,
			[Description(BLACKWHITE)]chup,
			[Description(BLACKWHITE)]eject,
			[Description(BLACKWHITE)]fastforward,
			[Description(BLACKWHITE)]input,
			[Description(BLACKWHITE)]instantreplay,
			[Description(BLACKWHITE)]last,
			[Description(BLACKWHITE)]mute,
			[Description(BLACKWHITE)]navdown,
			[Description(BLACKWHITE)]navright,
			[Description(BLACKWHITE)]navup,
			[Description(BLACKWHITE)]nevleft,
			[Description(BLACKWHITE)]pause,
			[Description(BLACKWHITE)]play,
			[Description(BLACKWHITE)]playpause,
			[Description(BLACKWHITE)]power,
			[Description(BLACKWHITE)]quickskip,
			[Description(BLACKWHITE)]rewind,
			[Description(BLACKWHITE)]search,
			[Description(BLACKWHITE)]skipback,
			[Description(BLACKWHITE)]skipforward,
			[Description(BLACKWHITE)]stepforward,
			[Description(BLACKWHITE)]stepreverse,
			[Description(BLACKWHITE)]stop,
			[Description(BLACKWHITE)]voldown,
			[Description(BLACKWHITE)]volup,
			[Description(COLORED)]thumbsup, 
			[Description(COLORED)]thumbsdown
		}

		[ObfuscationAttribute(Exclude = true)]
		public enum Icons
		{
			amplifier_icon = 0,
			cable_icon,
			cd_icon,
			dvd_icon,
			home_icon,
			receiver_icon,
			satellite_icon,
			tivo_icon,
			tv_icon,
			vcr_icon,
			video_accessory_icon,

			bath,
			dining,
			garage,
			gym,
			kitchen,
			living,
			office,
			pool,
			shortcuts_alloff,
			shortcuts_listenmusic,
			shortcuts_playgame,
			shortcuts_tv,
			shortcuts_watchmovie
		}

		/// <summary>
		/// Each button face is followed directly by its _down member; CreateRemoteButton(Common)
		/// takes the next value as the pressed face.
		/// </summary>
		[ObfuscationAttribute(Exclude = true)]
		public enum Common
		{ 
			main_center_slide = 0,
			yellow,
			yellow_down,
			blue,
			blue_down,
			red,
			red_down,
			green,
			green_down,
			a,
			a_down,
			b,
			b_down,
			c,
			c_down,
			d,
			d_down,

			//Nav
			button_tran_center,
			button_tran_center_down,
			button_controlpagenav_slider,
			button_controlpagenav_slider_down,

			//Transport
			tran_slider_bar,
			button_trans_slider,
			button_trans_slider_down
		}

		/// <summary>
		/// Order matters: three-slice buttons list left, tile and right, then their three pressed
		/// slices, and each transport end cap is followed by its _h pressed variant.
		/// </summary>
		[ObfuscationAttribute(Exclude = true)]
		public enum Colored
		{ 
			rocket_l = 0,
			rocket_l_up_down,
			rocket_l_low_down,

			rocket_s,
			rocket_s_up_down,
			rocket_s_low_down,

			button_tran_ltdown_lt,
			button_tran_ltdown_tile,
			button_tran_rtdown_rt,

			button_tran_ltdown_lt_h,
			button_tran_ltdown_tile_h,
			button_tran_rtdown_rt_h,

			button_tran_ltup_rt,
			button_tran_ltup_rt_h,

			button_tran_rtup_lt,
			button_tran_rtup_lt_h,

			button_tran_ltdown_rt,
			button_tran_ltdown_rt_h,

			button_tran_rtdown_lt,
			button_tran_rtdown_lt_h,

			button_w_lt,
			button_w_tile,
			button_w_rt,

			button_w_lt_down,
			button_w_tile_down,
			button_w_rt_down,

			button_s_lt,
			button_s_tile,
			button_s_rt,

			button_s_lt_down,
			button_s_tile_down,
			button_s_rt_down
		}

		#endregion

		public override Texture this[object enumListType]
		{
			get
			{
				// The runtime type of the boxed value picks the branch, and Enum.Parse of its name
				// recovers the int. For example, Symbol.blue (1) maps to 1 - _offset +
				// SymbolIndexOffset; Colored values are used unshifted.
				Type enumType = enumListType.GetType();
				int index = (int)Enum.Parse(enumType, enumListType.ToString());
				if (enumType.FullName == typeof (Common).FullName)
				{
					return this[index - _offset];
				}
				if (enumType.FullName == typeof (Symbol).FullName)
				{
					return this[index - _offset + SymbolIndexOffset];
				}
				if (enumType.FullName == typeof (Colored).FullName)
				{
					return this[index];
				}
				if (enumType.FullName == typeof (Icons).FullName)
				{
					return this[index - _offset + IconsIndexOffset];
				}
				return base[enumListType];
			}
		}

		/// <summary>
		/// A value with no matching member or no Description counts as black and white, so it gets
		/// tinted.
		/// </summary>
		private bool IsBlackWhite(Symbol smbl)
		{
			var memInfo = smbl.GetType().GetMember(smbl.ToString());
			if (memInfo != null && memInfo.Length > 0)
			{
				var attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);
				if (attrs != null && attrs.Length > 0)
				{
					return ((DescriptionAttribute)attrs[0]).Description == BLACKWHITE;
				}
			}
			return true;
		}

		private ControlPanelButton PrepareButtonFields(Drawable u, Drawable d, Drawable icon, Drawable dis, Text label, KeyEditMenu menu, FENTETRO.Nevo.Config.Control control)
		{
			// In icon-only mode with an icon, the label is blanked but kept. Otherwise, when there
			// is a label, the icon is dropped and the label is tinted, truncated and sized to the
			// up face's width. With no label at all, the icon passes through unchanged.
			if (icon != null && control.ShowMode == ShowMode.IconOnly)
			{
				if (label != null)
				{
					label.Value = string.Empty;
				}
			}
			else if (label != null)
			{
				icon = null;
				label.Tint = _fontColor;
				label.Truncate = true;
				label.Width = u.Width;
			}
			return new ControlPanelButton(u, d, icon, dis, label, menu);
		}

		public JogButton CreateNav()
		{
			Texture upTexture = this[Common.main_center_slide];
			// The jog area is a centred rectangle half the texture's size: a 200x100 texture gives
			// (50, 25, 100, 50).
			int halfW = upTexture.Width / 2;
			int halfH = upTexture.Height / 2;
			return new JogButton(new Image(upTexture),new Image(this[Common.button_controlpagenav_slider]),new Image(this[Common.button_controlpagenav_slider_down]),
				new Rectangle(halfW/2,halfH/2,halfW,halfH));
		}

		public Button CreateRemoteButton(Common type, Text label, KeyEditMenu menu, FENTETRO.Nevo.Config.Control control, Color disabledTint)
		{
            Image icon = GetImageForButton(control.Icon);
			var normal = new Image(this[type]);
			// type must be a face whose successor is its _down variant, e.g. red (5) gives
			// red_down (6). The disabled face tints a clone of the up texture.
			var pressed = new Image(this[(Common)((int)type + 1)]);
			var disabled = new Image(this[type].Clone());

			disabled.Tint = disabledTint;

			return PrepareButtonFields(normal, pressed, icon, disabled, label, menu, control);
		}

		public Button CreateRemoteButton(Colored type, int width, Text label, KeyEditMenu menu, FENTETRO.Nevo.Config.Control control, Color disabledTint)
		{
            Image icon = GetImageForButton(control.Icon);
            
			Drawable normal;
			Drawable pressed;
			switch (type)
			{
				// The shared left cap and tile join the chosen right cap; the pressed face uses
				// the _h slices with type + 1 as its right cap.
				case Colored.button_tran_ltup_rt:
				case Colored.button_tran_ltdown_rt:
					normal = new CompositeDrawable(
						this[Colored.button_tran_ltdown_lt],
						this[Colored.button_tran_ltdown_tile],
						this[type]
					);
					pressed = new CompositeDrawable(
						this[Colored.button_tran_ltdown_lt_h],
						this[Colored.button_tran_ltdown_tile_h],
						this[type + 1]
					);
					break;
				// Mirror of the case above: the chosen left cap, with type + 1 as its pressed
				// form, plus the shared tile and right cap.
				case Colored.button_tran_rtup_lt:
				case Colored.button_tran_rtdown_lt:
					 normal = new CompositeDrawable(
                        this[type],
                        this[Colored.button_tran_ltdown_tile],
						this[Colored.button_tran_rtdown_rt]
					);
					pressed = new CompositeDrawable(
						this[type + 1],
						this[Colored.button_tran_ltdown_tile_h],
						this[Colored.button_tran_rtdown_rt_h]
					);
					break;
				// type to type + 2 form the up face and the next three values the pressed face,
				// e.g. button_w_lt gives button_w_lt/tile/rt, then the three _down slices.
				default:
					normal = new CompositeDrawable(
						this[type],
						this[type + 1],
						this[type + 2]);
					pressed = new CompositeDrawable(
						this[type + 3],
						this[type + 4],
						this[type + 5]);
					break;
			}
			normal.Width = width;
			pressed.Width = width;

			// Every branch builds a CompositeDrawable, so the cast holds; the disabled face reuses
			// the up slices at the width already set.
			var disabled = ((CompositeDrawable) normal).CloneWithOtherTint(disabledTint);

			return PrepareButtonFields(normal, pressed, icon, disabled, label, menu, control);
		}

		public Rocker CreateRocker(bool large, Text label)
		{
			if (label != null)
			{
				label.Tint = _fontColor;
				label.Truncate = true;
			}
			return large ? new Rocker(this[Colored.rocket_l], this[Colored.rocket_l_up_down], this[Colored.rocket_l_low_down], label) :
				new Rocker(this[Colored.rocket_s], this[Colored.rocket_s_up_down], this[Colored.rocket_s_low_down], label);
		}

		public JogButton CreateSlider()
		{
			Texture upTexture = this[Common.tran_slider_bar];
			// The track is a zero-height line through the bar's middle spanning its central half:
			// a 400x40 bar gives (100, 20, 200, 0).
			return new JogButton(new Image(upTexture), new Image(this[Common.button_trans_slider]),
				new Image(this[Common.button_trans_slider_down]),
				new Rectangle(upTexture.Width/4, upTexture.Height/2, upTexture.Width/2, 0));
		}

		public ButtonPageImages GetButtonPageImages(string pageLabel)
		{
			string key = pageLabel;
			// Three page labels map to fixed keys; any other label is used as the key itself.
			switch (pageLabel)
			{
				case "Nav":
					key = "mini_key_bl_main";
					break;
				case "Transport":
					key = "mini_key_bl_trans";
					break;
				case "Digits":
					key = "mini_key_bl_digi";
					break;
			}
			Colored c;
			Colored ch;
			var images = new ButtonPageImages();
			// Both key and key + "hl" must parse as Colored, or the returned pair stays empty.
			if (Enum.TryParse(key, out c) && Enum.TryParse(key + "hl", out ch))
			{
				images.Up = new Image(this[c]);
				images.Down = new Image(this[ch]);
			}
			return images;
		}

        public Image GetImageForButton(string iconName)
        {
            Texture imageTexture = null;
            Symbol s;
            // Text that does not parse as a Symbol, including null, yields no icon; a parsed
            // symbol is tinted only when IsBlackWhite says so.
            if (Enum.TryParse(iconName, out s))
            {
                imageTexture = this[s];
            }
            Image icon = (imageTexture == null) ? null : new Image(imageTexture);
            if (icon != null && IsBlackWhite(s))
            {
                icon.Tint = _fontColor;
            }
            return icon;
        }
	}
}
