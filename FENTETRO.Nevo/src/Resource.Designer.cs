#pragma warning disable 1591

namespace FENTETRO.Nevo {
	
	
	/// <summary>
	///  Auto-generated class.<para>This class is generated from your application's resources. It
	///  mirrors certain resources with constants and static constructors so that they can be
	///  referred to in code.</para><para>You should not modify the contents of this file as
	///  your changes may be lost in the future (and will certainly be lost if this file is
	///  regenerated).</para> 
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public static void UpdateIdValues() {
			global::Rssdp.Resource.String.ApplicationName = global::FENTETRO.Nevo.Resource.String.ApplicationName;
			global::Rssdp.Resource.String.Hello = global::FENTETRO.Nevo.Resource.String.Hello;
		}

		public class Array {
			
			// aapt resource value: 0x7f050009
			public const int AMPSubDeviceTypes = 2131099657;
			
			// aapt resource value: 0x7f050008
			public const int AUDIOSubDeviceTypes = 2131099656;
			
			// aapt resource value: 0x7f050002
			public const int CABLESubDeviceTypes = 2131099650;
			
			// aapt resource value: 0x7f050007
			public const int CDSubDeviceTypes = 2131099655;
			
			// aapt resource value: 0x7f050004
			public const int DVDSubDeviceTypes = 2131099652;
			
			// aapt resource value: 0x7f050006
			public const int DVRSubDeviceTypes = 2131099654;
			
			// aapt resource value: 0x7f05000a
			public const int HomeAutomationSubDeviceTypes = 2131099658;
			
			// aapt resource value: 0x7f050001
			public const int SATSubDeviceTypes = 2131099649;
			
			// aapt resource value: 0x7f050000
			public const int TVSubDeviceTypes = 2131099648;
			
			// aapt resource value: 0x7f050005
			public const int VCRSubDeviceTypes = 2131099653;
			
			// aapt resource value: 0x7f050003
			public const int VideoAccessorySubDeviceTypes = 2131099651;
			
			static Array() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Array() {
			}
		}
		
		public class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int audio1 = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int audio2 = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int box1 = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int box2 = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int box3 = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int box4 = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int box5 = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int cd1 = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int dvdblack1 = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int dvdblack2 = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int dvdsilver = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int icon = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int icon48 = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int remote = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int remote_default = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int remote_home = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int remote_home_normal = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int remote_home_pressed = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int remote_ir = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int remote_logo = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int remote_mute = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int remote_mute_normal = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int remote_mute_pressed = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int remote_pause = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int remote_pause_normal = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int remote_pause_pressed = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int remote_play = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int remote_play_normal = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int remote_play_pressed = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int remote_voldown = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int remote_voldown_normal = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int remote_voldown_pressed = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int remote_volup = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int remote_volup_normal = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int remote_volup_pressed = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int remotepreview = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int splashscreen_landscape = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int splashscreen_portrait = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int statusbar_background = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int statusbar_btnmute = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int statusbar_btnmute_pressed = 2130837544;
			
			// aapt resource value: 0x7f020029
			public const int statusbar_btnmutesrc = 2130837545;
			
			// aapt resource value: 0x7f02002a
			public const int statusbar_btnpause = 2130837546;
			
			// aapt resource value: 0x7f02002b
			public const int statusbar_btnpause_pressed = 2130837547;
			
			// aapt resource value: 0x7f02002c
			public const int statusbar_btnpausesrc = 2130837548;
			
			// aapt resource value: 0x7f02002d
			public const int statusbar_btnplay = 2130837549;
			
			// aapt resource value: 0x7f02002e
			public const int statusbar_btnplay_pressed = 2130837550;
			
			// aapt resource value: 0x7f02002f
			public const int statusbar_btnplaysrc = 2130837551;
			
			// aapt resource value: 0x7f020030
			public const int tv1 = 2130837552;
			
			// aapt resource value: 0x7f020031
			public const int tv2 = 2130837553;
			
			// aapt resource value: 0x7f020032
			public const int uce_dvd = 2130837554;
			
			// aapt resource value: 0x7f020033
			public const int uce_dvr = 2130837555;
			
			// aapt resource value: 0x7f020034
			public const int uce_game = 2130837556;
			
			// aapt resource value: 0x7f020035
			public const int uce_music = 2130837557;
			
			// aapt resource value: 0x7f020036
			public const int uce_tv = 2130837558;
			
			// aapt resource value: 0x7f020037
			public const int va = 2130837559;
			
			// aapt resource value: 0x7f020038
			public const int vcrblack = 2130837560;
			
			// aapt resource value: 0x7f020039
			public const int vcrsilver = 2130837561;
			
			// aapt resource value: 0x7f02003a
			public const int splash = 2130837562;
			
			// aapt resource value: 0x7f02003b
			public const int splash_portrait = 2130837563;
			
			// aapt resource value: 0x7f02003c
			public const int logo32 = 2130837564;
			
			// aapt resource value: 0x7f02003d
			public const int tv1black = 2130837565;
			
			// aapt resource value: 0x7f02003e
			public const int tv2black = 2130837566;
			
			// aapt resource value: 0x7f02003f
			public const int audio1black = 2130837567;
			
			// aapt resource value: 0x7f020040
			public const int audio2black = 2130837568;
			
			// aapt resource value: 0x7f020041
			public const int dvd1silver = 2130837569;
			
			// aapt resource value: 0x7f020042
			public const int dvd2black = 2130837570;
			
			// aapt resource value: 0x7f020043
			public const int dvd3black = 2130837571;
			
			// aapt resource value: 0x7f020044
			public const int va1 = 2130837572;
			
			// aapt resource value: 0x7f020045
			public const int vaultrav = 2130837573;
			
			// aapt resource value: 0x7f020046
			public const int vagtv = 2130837574;
			
			// aapt resource value: 0x7f020047
			public const int vacoolpad = 2130837575;
			
			// aapt resource value: 0x7f020048
			public const int vaipad = 2130837576;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			// aapt resource value: 0x7f0c000e
			public const int BtnDefault = 2131296270;
			
			// aapt resource value: 0x7f0c0014
			public const int BtnHome = 2131296276;
			
			// aapt resource value: 0x7f0c0013
			public const int BtnMute = 2131296275;
			
			// aapt resource value: 0x7f0c0012
			public const int BtnPause = 2131296274;
			
			// aapt resource value: 0x7f0c0011
			public const int BtnPlay = 2131296273;
			
			// aapt resource value: 0x7f0c0010
			public const int BtnVolDown = 2131296272;
			
			// aapt resource value: 0x7f0c000f
			public const int BtnVolUp = 2131296271;
			
			// aapt resource value: 0x7f0c0001
			public const int MainGLView = 2131296257;
			
			// aapt resource value: 0x7f0c0003
			public const int SplashLogo = 2131296259;
			
			// aapt resource value: 0x7f0c0002
			public const int layoutSplashBg = 2131296258;
			
			// aapt resource value: 0x7f0c0000
			public const int mainlayout = 2131296256;
			
			// aapt resource value: 0x7f0c000a
			public const int relativelayout01 = 2131296266;
			
			// aapt resource value: 0x7f0c000d
			public const int remoteBackground = 2131296269;
			
			// aapt resource value: 0x7f0c000c
			public const int remoteiron = 2131296268;
			
			// aapt resource value: 0x7f0c000b
			public const int remoteview = 2131296267;
			
			// aapt resource value: 0x7f0c0006
			public const int statusbardevice = 2131296262;
			
			// aapt resource value: 0x7f0c0004
			public const int statusbaricon = 2131296260;
			
			// aapt resource value: 0x7f0c0005
			public const int statusbarroom = 2131296261;
			
			// aapt resource value: 0x7f0c0009
			public const int statusbtnmute = 2131296265;
			
			// aapt resource value: 0x7f0c0008
			public const int statusbtnpause = 2131296264;
			
			// aapt resource value: 0x7f0c0007
			public const int statusbtnplay = 2131296263;
			
			// aapt resource value: 0x7f090015
			public const int Image = 2131296277;
			
			// aapt resource value: 0x7f090016
			public const int Layout = 2131296278;
			
			// aapt resource value: 0x7f090017
			public const int Icon = 2131296279;
			
			// aapt resource value: 0x7f090018
			public const int RoomLabel = 2131296280;
			
			// aapt resource value: 0x7f090019
			public const int DeviceLabel = 2131296281;
			
			// aapt resource value: 0x7f09001a
			public const int PlayImageButton = 2131296282;
			
			// aapt resource value: 0x7f09001b
			public const int PauseImageButton = 2131296283;
			
			// aapt resource value: 0x7f09001c
			public const int MuteImageButton = 2131296284;
			
			// aapt resource value: 0x7f09001d
			public const int RemoteWidgetLayout_LinearLayout1_Button1 = 2131296285;
			
			// aapt resource value: 0x7f09001e
			public const int RemoteWidgetLayout_LinearLayout1_Button2 = 2131296286;
			
			// aapt resource value: 0x7f09001f
			public const int RemoteWidgetLayout_LinearLayout1_Button3 = 2131296287;
			
			// aapt resource value: 0x7f090020
			public const int RemoteWidgetLayout_LinearLayout1_Button4 = 2131296288;
			
			// aapt resource value: 0x7f090021
			public const int RemoteWidgetLayout_LinearLayout1_Button5 = 2131296289;
			
			// aapt resource value: 0x7f090022
			public const int RemoteWidgetLayout_LinearLayout1_Button6 = 2131296290;
			
			// aapt resource value: 0x7f090023
			public const int RemoteWidgetLayout_LinearLayout_AUTODETECT = 2131296291;
			
			// aapt resource value: 0x7f090024
			public const int RemoteWidgetLayout_ImageViewAdd = 2131296292;
			
			// aapt resource value: 0x7f090025
			public const int RemoteWidgetLayout_TextViewSelect = 2131296293;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Integer {
			
			// aapt resource value: 0x7f080002
			public const int ManualTesting_MaxWorkedFunctions = 2131165186;
			
			// aapt resource value: 0x7f080001
			public const int SetupMap_MaxTotalFunctions = 2131165185;
			
			// aapt resource value: 0x7f080000
			public const int SetupMap_MaxWorkedFunctions = 2131165184;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f030000
			public const int main = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int splashscreen = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int statusbarwidget = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int widget = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int SplashScreen = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int miniremotewidget = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int ForegroundNotification = 2130903046;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f0701d7
			public const int AboutMenuItemText = 2131034583;
			
			// aapt resource value: 0x7f070041
			public const int AboutMenu_About = 2131034177;
			
			// aapt resource value: 0x7f070044
			public const int AboutMenu_CheckUpdates = 2131034180;
			
			// aapt resource value: 0x7f070043
			public const int AboutMenu_Feedback = 2131034179;
			
			// aapt resource value: 0x7f070042
			public const int AboutMenu_Terms = 2131034178;
			
			// aapt resource value: 0x7f070045
			public const int About_ContactSupportLink = 2131034181;
			
			// aapt resource value: 0x7f070040
			public const int About_DesignedLabel = 2131034176;
			
			// aapt resource value: 0x7f07003f
			public const int About_PatentsLabel = 2131034175;
			
			// aapt resource value: 0x7f07024b
			public const int About_Rovi = 2131034699;
			
			// aapt resource value: 0x7f07003e
			public const int About_SoftwareVersionLabel = 2131034174;
			
			// aapt resource value: 0x7f070257
			public const int AccessoryWizard_SelectAccessory = 2131034711;
			
			// aapt resource value: 0x7f07025b
			public const int AccessoryWizard_SelectAccessory_Demo = 2131034715;
			
			// aapt resource value: 0x7f070258
			public const int AccessoryWizard_SelectAccessory_Hint1 = 2131034712;
			
			// aapt resource value: 0x7f070259
			public const int AccessoryWizard_SelectAccessory_Hint2 = 2131034713;
			
			// aapt resource value: 0x7f07025a
			public const int AccessoryWizard_SelectAccessory_MoreInfo = 2131034714;
			
			// aapt resource value: 0x7f07019b
			public const int AddDeviceWizardTitle = 2131034523;
			
			// aapt resource value: 0x7f0701b0
			public const int AddDevice_NewDeviceLabel = 2131034544;
			
			// aapt resource value: 0x7f07007b
			public const int Advanced = 2131034235;
			
			// aapt resource value: 0x7f070001
			public const int ApplicationName = 2131034113;
			
			// aapt resource value: 0x7f070017
			public const int Bt_Add = 2131034135;
			
			// aapt resource value: 0x7f07002d
			public const int Bt_Back = 2131034157;
			
			// aapt resource value: 0x7f070015
			public const int Bt_Cancel = 2131034133;
			
			// aapt resource value: 0x7f07001c
			public const int Bt_Clear = 2131034140;
			
			// aapt resource value: 0x7f07002c
			public const int Bt_CodeSearch = 2131034156;
			
			// aapt resource value: 0x7f07002b
			public const int Bt_ModelSearch = 2131034155;
			
			// aapt resource value: 0x7f070014
			public const int Bt_OK = 2131034132;
			
			// aapt resource value: 0x7f070019
			public const int Bt_Other = 2131034137;
			
			// aapt resource value: 0x7f07001a
			public const int Bt_OtherBrands = 2131034138;
			
			// aapt resource value: 0x7f07001b
			public const int Bt_OtherDevices = 2131034139;
			
			// aapt resource value: 0x7f07001d
			public const int Bt_Post = 2131034141;
			
			// aapt resource value: 0x7f070018
			public const int Bt_Remove = 2131034136;
			
			// aapt resource value: 0x7f070016
			public const int Bt_Setup = 2131034134;
			
			// aapt resource value: 0x7f07001e
			public const int Bt_SuppForum = 2131034142;
			
			// aapt resource value: 0x7f0701a5
			public const int Bt_Update = 2131034533;
			
			// aapt resource value: 0x7f070031
			public const int BtnFinish = 2131034161;
			
			// aapt resource value: 0x7f07021f
			public const int BtnTestNotWorkLabel = 2131034655;
			
			// aapt resource value: 0x7f07021e
			public const int BtnTestWorkedLabel = 2131034654;
			
			// aapt resource value: 0x7f070256
			public const int Btn_Next = 2131034710;
			
			// aapt resource value: 0x7f0701e0
			public const int BusyAnimation_Loading = 2131034592;
			
			// aapt resource value: 0x7f070048
			public const int ButtTxtContinue = 2131034184;
			
			// aapt resource value: 0x7f0701d8
			public const int CastMenuItemText = 2131034584;
			
			// aapt resource value: 0x7f0701de
			public const int Celebrity_Birthday = 2131034590;
			
			// aapt resource value: 0x7f0701df
			public const int Celebrity_Birthplace = 2131034591;
			
			// aapt resource value: 0x7f0701dd
			public const int Celebrity_RealName = 2131034589;
			
			// aapt resource value: 0x7f070207
			public const int ChanGuideFilter_Adult = 2131034631;
			
			// aapt resource value: 0x7f070206
			public const int ChanGuideFilter_Basic = 2131034630;
			
			// aapt resource value: 0x7f070203
			public const int ChanGuideFilter_HD = 2131034627;
			
			// aapt resource value: 0x7f070205
			public const int ChanGuideFilter_PPV = 2131034629;
			
			// aapt resource value: 0x7f070204
			public const int ChanGuideFilter_Premium = 2131034628;
			
			// aapt resource value: 0x7f07024c
			public const int ChanGuideFilter_SelectAll = 2131034700;
			
			// aapt resource value: 0x7f0701c6
			public const int ChanGuide_Loading = 2131034566;
			
			// aapt resource value: 0x7f0701c4
			public const int ChanGuide_Title = 2131034564;
			
			// aapt resource value: 0x7f070247
			public const int ChanTuningWizard_Skip = 2131034695;
			
			// aapt resource value: 0x7f070005
			public const int CheckForUpdateURL = 2131034117;
			
			// aapt resource value: 0x7f0701a9
			public const int CheckForUpdatedFailed = 2131034537;
			
			// aapt resource value: 0x7f07023f
			public const int CodesNotWork = 2131034687;
			
			// aapt resource value: 0x7f070081
			public const int ConfirmDeleteDeviceMessage = 2131034241;
			
			// aapt resource value: 0x7f070083
			public const int ConfirmDeleteDeviceTitle = 2131034243;
			
			// aapt resource value: 0x7f07009c
			public const int ConfirmDeleteFunctionMessage = 2131034268;
			
			// aapt resource value: 0x7f07009d
			public const int ConfirmDeleteFunctionTitle = 2131034269;
			
			// aapt resource value: 0x7f070082
			public const int ConfirmDeleteRoomMessage = 2131034242;
			
			// aapt resource value: 0x7f070084
			public const int ConfirmDeleteRoomTitle = 2131034244;
			
			// aapt resource value: 0x7f0701b3
			public const int ConfirmDeleteShortcutMessage = 2131034547;
			
			// aapt resource value: 0x7f0701b2
			public const int ConfirmDeleteShortcutTitle = 2131034546;
			
			// aapt resource value: 0x7f070208
			public const int CustomizeChanLineup = 2131034632;
			
			// aapt resource value: 0x7f0701e8
			public const int CustomizeDescr = 2131034600;
			
			// aapt resource value: 0x7f0701e7
			public const int CustomizeHeader = 2131034599;
			
			// aapt resource value: 0x7f07008f
			public const int CustomizeRemoteLabel = 2131034255;
			
			// aapt resource value: 0x7f0701aa
			public const int DefFuncLabel = 2131034538;
			
			// aapt resource value: 0x7f070080
			public const int DefValidationErrorMsg = 2131034240;
			
			// aapt resource value: 0x7f0701ba
			public const int DefaultDevice_Audio = 2131034554;
			
			// aapt resource value: 0x7f0701b9
			public const int DefaultDevice_Playback = 2131034553;
			
			// aapt resource value: 0x7f0701b8
			public const int DefaultDevice_STB = 2131034552;
			
			// aapt resource value: 0x7f0701b7
			public const int DefaultDevice_TV = 2131034551;
			
			// aapt resource value: 0x7f0701f1
			public const int DefaultShortcutName = 2131034609;
			
			// aapt resource value: 0x7f0701bb
			public const int DefaultShortcut_AllOff = 2131034555;
			
			// aapt resource value: 0x7f0701bc
			public const int DefaultShortcut_ListMusic = 2131034556;
			
			// aapt resource value: 0x7f0701bd
			public const int DefaultShortcut_PlayGame = 2131034557;
			
			// aapt resource value: 0x7f0701bf
			public const int DefaultShortcut_WatchMovie = 2131034559;
			
			// aapt resource value: 0x7f0701be
			public const int DefaultShortcut_WatchTV = 2131034558;
			
			// aapt resource value: 0x7f070085
			public const int DeleteContextMenuLabel = 2131034245;
			
			// aapt resource value: 0x7f0701f9
			public const int DemoButtonCaption = 2131034617;
			
			// aapt resource value: 0x7f070098
			public const int DeviceLabel_A = 2131034264;
			
			// aapt resource value: 0x7f070092
			public const int DeviceLabel_C = 2131034258;
			
			// aapt resource value: 0x7f070095
			public const int DeviceLabel_D = 2131034261;
			
			// aapt resource value: 0x7f070099
			public const int DeviceLabel_H = 2131034265;
			
			// aapt resource value: 0x7f070096
			public const int DeviceLabel_N = 2131034262;
			
			// aapt resource value: 0x7f070097
			public const int DeviceLabel_RM = 2131034263;
			
			// aapt resource value: 0x7f070091
			public const int DeviceLabel_S = 2131034257;
			
			// aapt resource value: 0x7f070090
			public const int DeviceLabel_T = 2131034256;
			
			// aapt resource value: 0x7f070094
			public const int DeviceLabel_V = 2131034260;
			
			// aapt resource value: 0x7f070093
			public const int DeviceLabel_Y = 2131034259;
			
			// aapt resource value: 0x7f070051
			public const int DeviceType_A = 2131034193;
			
			// aapt resource value: 0x7f07004b
			public const int DeviceType_C = 2131034187;
			
			// aapt resource value: 0x7f07004e
			public const int DeviceType_D = 2131034190;
			
			// aapt resource value: 0x7f070053
			public const int DeviceType_DVR = 2131034195;
			
			// aapt resource value: 0x7f070052
			public const int DeviceType_H = 2131034194;
			
			// aapt resource value: 0x7f07004f
			public const int DeviceType_N = 2131034191;
			
			// aapt resource value: 0x7f070050
			public const int DeviceType_RM = 2131034192;
			
			// aapt resource value: 0x7f07004a
			public const int DeviceType_S = 2131034186;
			
			// aapt resource value: 0x7f070049
			public const int DeviceType_T = 2131034185;
			
			// aapt resource value: 0x7f07004d
			public const int DeviceType_V = 2131034189;
			
			// aapt resource value: 0x7f07004c
			public const int DeviceType_Y = 2131034188;
			
			// aapt resource value: 0x7f070074
			public const int DeviceUsage_ReportId = 2131034228;
			
			// aapt resource value: 0x7f070072
			public const int DeviceUsage_ReportType = 2131034226;
			
			// aapt resource value: 0x7f070073
			public const int DeviceUsage_ReportVersion = 2131034227;
			
			// aapt resource value: 0x7f070211
			public const int DiscoveringUCEActivities = 2131034641;
			
			// aapt resource value: 0x7f070222
			public const int DiscreetPowerOffLabel = 2131034658;
			
			// aapt resource value: 0x7f070221
			public const int DiscreetPowerOnLabel = 2131034657;
			
			// aapt resource value: 0x7f0701ae
			public const int Dlg_Brand_Hint = 2131034542;
			
			// aapt resource value: 0x7f070027
			public const int Dlg_Brands_Title = 2131034151;
			
			// aapt resource value: 0x7f070023
			public const int Dlg_DeviceCode_Hint = 2131034147;
			
			// aapt resource value: 0x7f070022
			public const int Dlg_DeviceCode_Text = 2131034146;
			
			// aapt resource value: 0x7f070021
			public const int Dlg_DeviceCode_Title = 2131034145;
			
			// aapt resource value: 0x7f0701af
			public const int Dlg_DeviceType_Hint = 2131034543;
			
			// aapt resource value: 0x7f07002a
			public const int Dlg_IncorrectCode_Message = 2131034154;
			
			// aapt resource value: 0x7f070029
			public const int Dlg_IncorrectCode_Title = 2131034153;
			
			// aapt resource value: 0x7f070020
			public const int Dlg_KeyFunc_Hint = 2131034144;
			
			// aapt resource value: 0x7f07001f
			public const int Dlg_KeyFunc_Title = 2131034143;
			
			// aapt resource value: 0x7f070026
			public const int Dlg_ModelNumber_Hint = 2131034150;
			
			// aapt resource value: 0x7f070025
			public const int Dlg_ModelNumber_Text = 2131034149;
			
			// aapt resource value: 0x7f070024
			public const int Dlg_ModelNumber_Title = 2131034148;
			
			// aapt resource value: 0x7f07007e
			public const int Dlg_ReachDeviceLimit = 2131034238;
			
			// aapt resource value: 0x7f070028
			public const int Dlg_Subtypes_Title = 2131034152;
			
			// aapt resource value: 0x7f07007f
			public const int Dlg_WarningTitle = 2131034239;
			
			// aapt resource value: 0x7f07005a
			public const int DontShow = 2131034202;
			
			// aapt resource value: 0x7f070047
			public const int EULACEnd = 2131034183;
			
			// aapt resource value: 0x7f07024d
			public const int EditChanNumbers_Title = 2131034701;
			
			// aapt resource value: 0x7f070086
			public const int EditContextMenuLabel = 2131034246;
			
			// aapt resource value: 0x7f070243
			public const int EditDevicePage = 2131034691;
			
			// aapt resource value: 0x7f07019c
			public const int EditDeviceWizardTitle = 2131034524;
			
			// aapt resource value: 0x7f07008e
			public const int EditFunction = 2131034254;
			
			// aapt resource value: 0x7f07008c
			public const int EditKeysLabel = 2131034252;
			
			// aapt resource value: 0x7f07008b
			public const int EditKeysLabelHeader = 2131034251;
			
			// aapt resource value: 0x7f07008a
			public const int EditKeysLabelTag = 2131034250;
			
			// aapt resource value: 0x7f07008d
			public const int EditLabel = 2131034253;
			
			// aapt resource value: 0x7f070250
			public const int EditPortalKeys = 2131034704;
			
			// aapt resource value: 0x7f070253
			public const int EditPortalKeys_ChannelKeys = 2131034707;
			
			// aapt resource value: 0x7f07024e
			public const int EditPortalKeys_Hint = 2131034702;
			
			// aapt resource value: 0x7f070255
			public const int EditPortalKeys_PowerKey = 2131034709;
			
			// aapt resource value: 0x7f070251
			public const int EditPortalKeys_SelectKeyGroup = 2131034705;
			
			// aapt resource value: 0x7f070252
			public const int EditPortalKeys_TransportKeys = 2131034706;
			
			// aapt resource value: 0x7f070254
			public const int EditPortalKeys_VolumeKeys = 2131034708;
			
			// aapt resource value: 0x7f07003c
			public const int Email_Feedback_Brand = 2131034172;
			
			// aapt resource value: 0x7f07003b
			public const int Email_Feedback_DeviceType = 2131034171;
			
			// aapt resource value: 0x7f07003d
			public const int Email_Feedback_Model = 2131034173;
			
			// aapt resource value: 0x7f070039
			public const int Email_Feedback_OS = 2131034169;
			
			// aapt resource value: 0x7f070038
			public const int Email_Feedback_Subject = 2131034168;
			
			// aapt resource value: 0x7f07003a
			public const int Email_Feedback_TabletModel = 2131034170;
			
			// aapt resource value: 0x7f070037
			public const int Email_Feedback_To = 2131034167;
			
			// aapt resource value: 0x7f070012
			public const int EmptyRoomText = 2131034130;
			
			// aapt resource value: 0x7f07005b
			public const int ExitTutorial = 2131034203;
			
			// aapt resource value: 0x7f07023c
			public const int FailedtoSendEmail = 2131034684;
			
			// aapt resource value: 0x7f070223
			public const int FirstTimeLaunchText_part1 = 2131034659;
			
			// aapt resource value: 0x7f07019d
			public const int FunctionsFileName = 2131034525;
			
			// aapt resource value: 0x7f0701cb
			public const int GuideFiltersCaption = 2131034571;
			
			// aapt resource value: 0x7f0701da
			public const int HD = 2131034586;
			
			// aapt resource value: 0x7f0701a8
			public const int HasUpdates = 2131034536;
			
			// aapt resource value: 0x7f070000
			public const int Hello = 2131034112;
			
			// aapt resource value: 0x7f070046
			public const int HelpURL = 2131034182;
			
			// aapt resource value: 0x7f07024a
			public const int IRBridgeWarning_DonwShowAgain = 2131034698;
			
			// aapt resource value: 0x7f070249
			public const int IRBridgeWarning_Text = 2131034697;
			
			// aapt resource value: 0x7f070248
			public const int IRBridgeWarning_Title = 2131034696;
			
			// aapt resource value: 0x7f07009a
			public const int InitSetupHintText = 2131034266;
			
			// aapt resource value: 0x7f070245
			public const int InputMenuEdit_ActiveOption = 2131034693;
			
			// aapt resource value: 0x7f070246
			public const int InputMenuEdit_Title = 2131034694;
			
			// aapt resource value: 0x7f0701f3
			public const int IrBridgesFoundDialogCaption = 2131034611;
			
			// aapt resource value: 0x7f070006
			public const int JavaServicePackageName = 2131034118;
			
			// aapt resource value: 0x7f0701f0
			public const int LandingAfter = 2131034608;
			
			// aapt resource value: 0x7f0701eb
			public const int LandingDevice = 2131034603;
			
			// aapt resource value: 0x7f0701ed
			public const int LandingGuide = 2131034605;
			
			// aapt resource value: 0x7f0701ee
			public const int LandingNothing = 2131034606;
			
			// aapt resource value: 0x7f0701ef
			public const int LandingRecorded = 2131034607;
			
			// aapt resource value: 0x7f0701ec
			public const int LandingShows = 2131034604;
			
			// aapt resource value: 0x7f0701ab
			public const int MarketURL = 2131034539;
			
			// aapt resource value: 0x7f07000d
			public const int MenuAddDevice = 2131034125;
			
			// aapt resource value: 0x7f07000e
			public const int MenuAddRoom = 2131034126;
			
			// aapt resource value: 0x7f0701b1
			public const int MenuAddShortcut = 2131034545;
			
			// aapt resource value: 0x7f07026d
			public const int MenuCheckForPortalUpdate = 2131034733;
			
			// aapt resource value: 0x7f07024f
			public const int MenuEditPortal = 2131034703;
			
			// aapt resource value: 0x7f070013
			public const int MenuEditRoom = 2131034131;
			
			// aapt resource value: 0x7f070011
			public const int MenuHelp = 2131034129;
			
			// aapt resource value: 0x7f0701fd
			public const int MenuScanIRBridge = 2131034621;
			
			// aapt resource value: 0x7f07000f
			public const int MenuSettings = 2131034127;
			
			// aapt resource value: 0x7f070010
			public const int MenuVolumeLock = 2131034128;
			
			// aapt resource value: 0x7f0701c0
			public const int Menu_AllChannels = 2131034560;
			
			// aapt resource value: 0x7f0701c3
			public const int Menu_Favhannels = 2131034563;
			
			// aapt resource value: 0x7f0701c1
			public const int Menu_HDChannels = 2131034561;
			
			// aapt resource value: 0x7f0701c2
			public const int Menu_PPVhannels = 2131034562;
			
			// aapt resource value: 0x7f070089
			public const int MissingBrandEmailText = 2131034249;
			
			// aapt resource value: 0x7f0701a3
			public const int NavEditDlgTitle = 2131034531;
			
			// aapt resource value: 0x7f07006d
			public const int NevoSmartStatusbarServiceText = 2131034221;
			
			// aapt resource value: 0x7f070224
			public const int NevoTermsOfUse = 2131034660;
			
			// aapt resource value: 0x7f070226
			public const int NevoTourTitle_Connect = 2131034662;
			
			// aapt resource value: 0x7f070227
			public const int NevoTourTitle_Control = 2131034663;
			
			// aapt resource value: 0x7f070228
			public const int NevoTourTitle_Interact = 2131034664;
			
			// aapt resource value: 0x7f07022a
			public const int NevoTour_Page1 = 2131034666;
			
			// aapt resource value: 0x7f070234
			public const int NevoTour_Page10 = 2131034676;
			
			// aapt resource value: 0x7f07022b
			public const int NevoTour_Page2 = 2131034667;
			
			// aapt resource value: 0x7f07022c
			public const int NevoTour_Page2_WithLocalIR = 2131034668;
			
			// aapt resource value: 0x7f07022d
			public const int NevoTour_Page3 = 2131034669;
			
			// aapt resource value: 0x7f07022e
			public const int NevoTour_Page4 = 2131034670;
			
			// aapt resource value: 0x7f07022f
			public const int NevoTour_Page5 = 2131034671;
			
			// aapt resource value: 0x7f070230
			public const int NevoTour_Page6 = 2131034672;
			
			// aapt resource value: 0x7f070231
			public const int NevoTour_Page7 = 2131034673;
			
			// aapt resource value: 0x7f070232
			public const int NevoTour_Page8 = 2131034674;
			
			// aapt resource value: 0x7f070233
			public const int NevoTour_Page9 = 2131034675;
			
			// aapt resource value: 0x7f070229
			public const int NevoTour_Skip = 2131034665;
			
			// aapt resource value: 0x7f0701ad
			public const int NewVersionAvailable = 2131034541;
			
			// aapt resource value: 0x7f0701ac
			public const int NewVersionAvailableTitle = 2131034540;
			
			// aapt resource value: 0x7f0701db
			public const int Next = 2131034587;
			
			// aapt resource value: 0x7f0701f6
			public const int NoIrBridgesFoundDialogCaption = 2131034614;
			
			// aapt resource value: 0x7f0701f7
			public const int NoIrBridgesFoundDialogText = 2131034615;
			
			// aapt resource value: 0x7f0701f8
			public const int NoIrBridgesFoundHyperlinkText = 2131034616;
			
			// aapt resource value: 0x7f07023e
			public const int NoShortcutActionRecorede = 2131034686;
			
			// aapt resource value: 0x7f0701a7
			public const int NoUpdates = 2131034535;
			
			// aapt resource value: 0x7f070088
			public const int NotListedBrandsOptionText = 2131034248;
			
			// aapt resource value: 0x7f070009
			public const int OnlineOEMId_Pritatro = 2131034121;
			
			// aapt resource value: 0x7f0701e9
			public const int OptimizeDescr = 2131034601;
			
			// aapt resource value: 0x7f070210
			public const int OrientationSetings_Dynamic = 2131034640;
			
			// aapt resource value: 0x7f07020e
			public const int OrientationSetings_Horizontal = 2131034638;
			
			// aapt resource value: 0x7f07020f
			public const int OrientationSetings_Vertical = 2131034639;
			
			// aapt resource value: 0x7f070242
			public const int PeelSmartRemoteApp = 2131034690;
			
			// aapt resource value: 0x7f0701d9
			public const int PhotoMenuItemText = 2131034585;
			
			// aapt resource value: 0x7f070260
			public const int PortalWizard_Connected = 2131034720;
			
			// aapt resource value: 0x7f07025f
			public const int PortalWizard_ConnectedTitle = 2131034719;
			
			// aapt resource value: 0x7f070261
			public const int PortalWizard_ConnectingHint1 = 2131034721;
			
			// aapt resource value: 0x7f070262
			public const int PortalWizard_ConnectingHint2 = 2131034722;
			
			// aapt resource value: 0x7f070266
			public const int PortalWizard_PlacePortal = 2131034726;
			
			// aapt resource value: 0x7f070265
			public const int PortalWizard_PlacePortalTitle = 2131034725;
			
			// aapt resource value: 0x7f070264
			public const int PortalWizard_searching = 2131034724;
			
			// aapt resource value: 0x7f070267
			public const int Portal_BatteryWarning = 2131034727;
			
			// aapt resource value: 0x7f070269
			public const int Portal_PleaseWaitWhileUpdating = 2131034729;
			
			// aapt resource value: 0x7f070268
			public const int Portal_UpToDate = 2131034728;
			
			// aapt resource value: 0x7f07026b
			public const int Portal_UpdateCompleted = 2131034731;
			
			// aapt resource value: 0x7f07026a
			public const int Portal_UpdateSuccessful = 2131034730;
			
			// aapt resource value: 0x7f07026c
			public const int Portal_UpdateUnsuccessful = 2131034732;
			
			// aapt resource value: 0x7f070220
			public const int PowerInputPanelTitle = 2131034656;
			
			// aapt resource value: 0x7f070079
			public const int PowerPopup_Caption = 2131034233;
			
			// aapt resource value: 0x7f070056
			public const int PrimaryDeviceGroup_Audio = 2131034198;
			
			// aapt resource value: 0x7f070054
			public const int PrimaryDeviceGroup_Display = 2131034196;
			
			// aapt resource value: 0x7f070058
			public const int PrimaryDeviceGroup_HomeControl = 2131034200;
			
			// aapt resource value: 0x7f070057
			public const int PrimaryDeviceGroup_Playback = 2131034199;
			
			// aapt resource value: 0x7f070055
			public const int PrimaryDeviceGroup_STB = 2131034197;
			
			// aapt resource value: 0x7f07000a
			public const int ProductCode = 2131034122;
			
			// aapt resource value: 0x7f07000b
			public const int ProductCodeMiniIRBlaster = 2131034123;
			
			// aapt resource value: 0x7f07000c
			public const int ProductEncryptionVector = 2131034124;
			
			// aapt resource value: 0x7f070002
			public const int ProductName = 2131034114;
			
			// aapt resource value: 0x7f070007
			public const int ProductOEMId = 2131034119;
			
			// aapt resource value: 0x7f070008
			public const int ProductOEMIdMiniQS = 2131034120;
			
			// aapt resource value: 0x7f0701d4
			public const int ProgramCategory_AllShows = 2131034580;
			
			// aapt resource value: 0x7f0701cf
			public const int ProgramCategory_ChildrenFamily = 2131034575;
			
			// aapt resource value: 0x7f0701d0
			public const int ProgramCategory_Lifestyle = 2131034576;
			
			// aapt resource value: 0x7f0701ce
			public const int ProgramCategory_Movies = 2131034574;
			
			// aapt resource value: 0x7f0701d1
			public const int ProgramCategory_Music = 2131034577;
			
			// aapt resource value: 0x7f0701d3
			public const int ProgramCategory_MyShows = 2131034579;
			
			// aapt resource value: 0x7f0701cc
			public const int ProgramCategory_News = 2131034572;
			
			// aapt resource value: 0x7f0701d2
			public const int ProgramCategory_Other = 2131034578;
			
			// aapt resource value: 0x7f0701cd
			public const int ProgramCategory_Sports = 2131034573;
			
			// aapt resource value: 0x7f0701ca
			public const int ProgramGuideMenuItem = 2131034570;
			
			// aapt resource value: 0x7f0701c7
			public const int ProgramGuideProviderCaption = 2131034567;
			
			// aapt resource value: 0x7f0701c9
			public const int ProgramGuideProviderSelect = 2131034569;
			
			// aapt resource value: 0x7f070202
			public const int ProgramGuideSetupHint = 2131034626;
			
			// aapt resource value: 0x7f070200
			public const int ProgramGuideSetupWizardCaption = 2131034624;
			
			// aapt resource value: 0x7f0701c8
			public const int ProgramGuideZipHint = 2131034568;
			
			// aapt resource value: 0x7f0701fb
			public const int PurchaseIrBridgesUri = 2131034619;
			
			// aapt resource value: 0x7f070003
			public const int QuicksetOnlineURL = 2131034115;
			
			// aapt resource value: 0x7f070004
			public const int QuicksetReportingURL = 2131034116;
			
			// aapt resource value: 0x7f0701e1
			public const int RecAddTxt = 2131034593;
			
			// aapt resource value: 0x7f0701e3
			public const int RecNowTxt = 2131034595;
			
			// aapt resource value: 0x7f0701e2
			public const int RecRemoveTxt = 2131034594;
			
			// aapt resource value: 0x7f0701e5
			public const int RecShortcut = 2131034597;
			
			// aapt resource value: 0x7f0701e4
			public const int RecStopTxt = 2131034596;
			
			// aapt resource value: 0x7f0701fc
			public const int RecordFailed = 2131034620;
			
			// aapt resource value: 0x7f0701f5
			public const int RemoveBridgeMenuItemCaption = 2131034613;
			
			// aapt resource value: 0x7f070087
			public const int ReplaceContextMenuLabel = 2131034247;
			
			// aapt resource value: 0x7f0701b5
			public const int RunShortcutLocalIRHint = 2131034549;
			
			// aapt resource value: 0x7f0701b4
			public const int RunShortcutTitle = 2131034548;
			
			// aapt resource value: 0x7f0701b6
			public const int RunShortcut_Stop = 2131034550;
			
			// aapt resource value: 0x7f0701f2
			public const int SarchingForBridgesDialogText = 2131034610;
			
			// aapt resource value: 0x7f070244
			public const int ScreenResolutionRequired = 2131034692;
			
			// aapt resource value: 0x7f07021b
			public const int SearchingUCEActivities = 2131034651;
			
			// aapt resource value: 0x7f0701a6
			public const int SearchingUpdates = 2131034534;
			
			// aapt resource value: 0x7f0701f4
			public const int SetupLaterMenuItemCaption = 2131034612;
			
			// aapt resource value: 0x7f0701a1
			public const int SetupOverlayCloseButtonCaption = 2131034529;
			
			// aapt resource value: 0x7f0701ea
			public const int ShortcutOptimizationText = 2131034602;
			
			// aapt resource value: 0x7f070059
			public const int Splash = 2131034201;
			
			// aapt resource value: 0x7f0701e6
			public const int StopRecShortcut = 2131034598;
			
			// aapt resource value: 0x7f070078
			public const int SystemInfo_ReportFormat = 2131034232;
			
			// aapt resource value: 0x7f070077
			public const int SystemInfo_ReportId = 2131034231;
			
			// aapt resource value: 0x7f070075
			public const int SystemInfo_ReportType = 2131034229;
			
			// aapt resource value: 0x7f070076
			public const int SystemInfo_ReportVersion = 2131034230;
			
			// aapt resource value: 0x7f070235
			public const int ToastFunction_Home = 2131034677;
			
			// aapt resource value: 0x7f07023a
			public const int ToastFunction_Mute = 2131034682;
			
			// aapt resource value: 0x7f070239
			public const int ToastFunction_Pause = 2131034681;
			
			// aapt resource value: 0x7f070238
			public const int ToastFunction_Play = 2131034680;
			
			// aapt resource value: 0x7f07023b
			public const int ToastFunction_PlayPause = 2131034683;
			
			// aapt resource value: 0x7f070237
			public const int ToastFunction_VOLDOWN = 2131034679;
			
			// aapt resource value: 0x7f070236
			public const int ToastFunction_VOLUP = 2131034678;
			
			// aapt resource value: 0x7f0701c5
			public const int Today = 2131034565;
			
			// aapt resource value: 0x7f0701fa
			public const int TryAgainButtonCaption = 2131034618;
			
			// aapt resource value: 0x7f07020d
			public const int TuningBehaviorErrorStatus = 2131034637;
			
			// aapt resource value: 0x7f07020a
			public const int TuningBehaviorHint = 2131034634;
			
			// aapt resource value: 0x7f07020b
			public const int TuningBehaviorStatus = 2131034635;
			
			// aapt resource value: 0x7f070209
			public const int TuningBehaviorTitle = 2131034633;
			
			// aapt resource value: 0x7f07020c
			public const int TuningNoDeviceError = 2131034636;
			
			// aapt resource value: 0x7f0701fe
			public const int TurnOnWifi = 2131034622;
			
			// aapt resource value: 0x7f0701ff
			public const int TurnOnWifi_Message = 2131034623;
			
			// aapt resource value: 0x7f070201
			public const int TurnWizardCaption = 2131034625;
			
			// aapt resource value: 0x7f070036
			public const int Txt_CodeSetStatus = 2131034166;
			
			// aapt resource value: 0x7f070035
			public const int Txt_DefaultRoom = 2131034165;
			
			// aapt resource value: 0x7f070030
			public const int Txt_DeviceIconTypeSelectTitle = 2131034160;
			
			// aapt resource value: 0x7f070032
			public const int Txt_HelpFilterHint = 2131034162;
			
			// aapt resource value: 0x7f070033
			public const int Txt_HelpQuestion = 2131034163;
			
			// aapt resource value: 0x7f070034
			public const int Txt_IssueFieldHint = 2131034164;
			
			// aapt resource value: 0x7f07002f
			public const int Txt_PointTablet = 2131034159;
			
			// aapt resource value: 0x7f07019f
			public const int Txt_SetupSelectDeviceTypeAdd = 2131034527;
			
			// aapt resource value: 0x7f0701a0
			public const int Txt_SetupSelectDeviceTypeReplace = 2131034528;
			
			// aapt resource value: 0x7f07002e
			public const int Txt_SpeedUpSetup = 2131034158;
			
			// aapt resource value: 0x7f07021c
			public const int UCEActivitiesImported = 2131034652;
			
			// aapt resource value: 0x7f070213
			public const int UCEActivity_Bluray = 2131034643;
			
			// aapt resource value: 0x7f070214
			public const int UCEActivity_DVR = 2131034644;
			
			// aapt resource value: 0x7f070215
			public const int UCEActivity_Game = 2131034645;
			
			// aapt resource value: 0x7f070216
			public const int UCEActivity_Music = 2131034646;
			
			// aapt resource value: 0x7f070212
			public const int UCEActivity_TV = 2131034642;
			
			// aapt resource value: 0x7f07021a
			public const int UCEDefaultRoomName = 2131034650;
			
			// aapt resource value: 0x7f07019e
			public const int UCEFunctionsFileName = 2131034526;
			
			// aapt resource value: 0x7f07021d
			public const int UCENoValidConnection = 2131034653;
			
			// aapt resource value: 0x7f070219
			public const int UCEfunct22 = 2131034649;
			
			// aapt resource value: 0x7f070218
			public const int UCEfunct38 = 2131034648;
			
			// aapt resource value: 0x7f070217
			public const int UCEfunct41 = 2131034647;
			
			// aapt resource value: 0x7f070241
			public const int UEIQSSDKRequired = 2131034689;
			
			// aapt resource value: 0x7f0701dc
			public const int UpNext = 2131034588;
			
			// aapt resource value: 0x7f07025e
			public const int UpdatePortalSoftware_InProgress = 2131034718;
			
			// aapt resource value: 0x7f070263
			public const int UpdatePortalSoftware_PairingTitle = 2131034723;
			
			// aapt resource value: 0x7f07025d
			public const int UpdatePortalSoftware_Success = 2131034717;
			
			// aapt resource value: 0x7f07025c
			public const int UpdatePortalSoftware_Title = 2131034716;
			
			// aapt resource value: 0x7f07023d
			public const int UseInternalIRBlaster = 2131034685;
			
			// aapt resource value: 0x7f07007a
			public const int VolumeLock_ActiveDevice = 2131034234;
			
			// aapt resource value: 0x7f07007d
			public const int VolumeTitle = 2131034237;
			
			// aapt resource value: 0x7f0701d6
			public const int WatchBtnText = 2131034582;
			
			// aapt resource value: 0x7f070240
			public const int WriteInSupportQuestion = 2131034688;
			
			// aapt resource value: 0x7f070225
			public const int btnStart = 2131034661;
			
			// aapt resource value: 0x7f07005c
			public const int dlg_SettingsCaption = 2131034204;
			
			// aapt resource value: 0x7f0700a7
			public const int func1 = 2131034279;
			
			// aapt resource value: 0x7f0700b0
			public const int func10 = 2131034288;
			
			// aapt resource value: 0x7f07010a
			public const int func100 = 2131034378;
			
			// aapt resource value: 0x7f07010b
			public const int func101 = 2131034379;
			
			// aapt resource value: 0x7f07010c
			public const int func102 = 2131034380;
			
			// aapt resource value: 0x7f07010d
			public const int func103 = 2131034381;
			
			// aapt resource value: 0x7f07010e
			public const int func104 = 2131034382;
			
			// aapt resource value: 0x7f07010f
			public const int func105 = 2131034383;
			
			// aapt resource value: 0x7f070110
			public const int func106 = 2131034384;
			
			// aapt resource value: 0x7f070111
			public const int func107 = 2131034385;
			
			// aapt resource value: 0x7f070112
			public const int func108 = 2131034386;
			
			// aapt resource value: 0x7f070113
			public const int func109 = 2131034387;
			
			// aapt resource value: 0x7f0700b1
			public const int func11 = 2131034289;
			
			// aapt resource value: 0x7f070114
			public const int func110 = 2131034388;
			
			// aapt resource value: 0x7f070115
			public const int func111 = 2131034389;
			
			// aapt resource value: 0x7f070116
			public const int func112 = 2131034390;
			
			// aapt resource value: 0x7f070117
			public const int func113 = 2131034391;
			
			// aapt resource value: 0x7f070118
			public const int func114 = 2131034392;
			
			// aapt resource value: 0x7f070119
			public const int func115 = 2131034393;
			
			// aapt resource value: 0x7f07011a
			public const int func116 = 2131034394;
			
			// aapt resource value: 0x7f07011b
			public const int func117 = 2131034395;
			
			// aapt resource value: 0x7f07011c
			public const int func118 = 2131034396;
			
			// aapt resource value: 0x7f07011d
			public const int func119 = 2131034397;
			
			// aapt resource value: 0x7f0700b2
			public const int func12 = 2131034290;
			
			// aapt resource value: 0x7f07011e
			public const int func120 = 2131034398;
			
			// aapt resource value: 0x7f07011f
			public const int func121 = 2131034399;
			
			// aapt resource value: 0x7f070120
			public const int func122 = 2131034400;
			
			// aapt resource value: 0x7f070121
			public const int func123 = 2131034401;
			
			// aapt resource value: 0x7f070122
			public const int func124 = 2131034402;
			
			// aapt resource value: 0x7f070123
			public const int func125 = 2131034403;
			
			// aapt resource value: 0x7f070124
			public const int func126 = 2131034404;
			
			// aapt resource value: 0x7f070125
			public const int func127 = 2131034405;
			
			// aapt resource value: 0x7f070126
			public const int func128 = 2131034406;
			
			// aapt resource value: 0x7f070127
			public const int func129 = 2131034407;
			
			// aapt resource value: 0x7f0700b3
			public const int func13 = 2131034291;
			
			// aapt resource value: 0x7f070128
			public const int func130 = 2131034408;
			
			// aapt resource value: 0x7f070129
			public const int func131 = 2131034409;
			
			// aapt resource value: 0x7f07012a
			public const int func132 = 2131034410;
			
			// aapt resource value: 0x7f07012b
			public const int func133 = 2131034411;
			
			// aapt resource value: 0x7f07012c
			public const int func134 = 2131034412;
			
			// aapt resource value: 0x7f07012d
			public const int func135 = 2131034413;
			
			// aapt resource value: 0x7f07012e
			public const int func136 = 2131034414;
			
			// aapt resource value: 0x7f07012f
			public const int func137 = 2131034415;
			
			// aapt resource value: 0x7f070130
			public const int func138 = 2131034416;
			
			// aapt resource value: 0x7f070131
			public const int func139 = 2131034417;
			
			// aapt resource value: 0x7f0700b4
			public const int func14 = 2131034292;
			
			// aapt resource value: 0x7f070132
			public const int func140 = 2131034418;
			
			// aapt resource value: 0x7f070133
			public const int func141 = 2131034419;
			
			// aapt resource value: 0x7f070134
			public const int func142 = 2131034420;
			
			// aapt resource value: 0x7f070135
			public const int func143 = 2131034421;
			
			// aapt resource value: 0x7f070136
			public const int func144 = 2131034422;
			
			// aapt resource value: 0x7f070137
			public const int func145 = 2131034423;
			
			// aapt resource value: 0x7f070138
			public const int func146 = 2131034424;
			
			// aapt resource value: 0x7f070139
			public const int func147 = 2131034425;
			
			// aapt resource value: 0x7f07013a
			public const int func148 = 2131034426;
			
			// aapt resource value: 0x7f07013b
			public const int func149 = 2131034427;
			
			// aapt resource value: 0x7f0700b5
			public const int func15 = 2131034293;
			
			// aapt resource value: 0x7f07013c
			public const int func150 = 2131034428;
			
			// aapt resource value: 0x7f07013d
			public const int func151 = 2131034429;
			
			// aapt resource value: 0x7f07013e
			public const int func152 = 2131034430;
			
			// aapt resource value: 0x7f07013f
			public const int func153 = 2131034431;
			
			// aapt resource value: 0x7f070140
			public const int func154 = 2131034432;
			
			// aapt resource value: 0x7f070141
			public const int func155 = 2131034433;
			
			// aapt resource value: 0x7f070142
			public const int func156 = 2131034434;
			
			// aapt resource value: 0x7f070143
			public const int func157 = 2131034435;
			
			// aapt resource value: 0x7f070144
			public const int func158 = 2131034436;
			
			// aapt resource value: 0x7f070145
			public const int func159 = 2131034437;
			
			// aapt resource value: 0x7f0700b6
			public const int func16 = 2131034294;
			
			// aapt resource value: 0x7f070146
			public const int func160 = 2131034438;
			
			// aapt resource value: 0x7f070147
			public const int func161 = 2131034439;
			
			// aapt resource value: 0x7f070148
			public const int func162 = 2131034440;
			
			// aapt resource value: 0x7f070149
			public const int func163 = 2131034441;
			
			// aapt resource value: 0x7f07014a
			public const int func164 = 2131034442;
			
			// aapt resource value: 0x7f07014b
			public const int func165 = 2131034443;
			
			// aapt resource value: 0x7f07014c
			public const int func166 = 2131034444;
			
			// aapt resource value: 0x7f07014d
			public const int func167 = 2131034445;
			
			// aapt resource value: 0x7f07014e
			public const int func168 = 2131034446;
			
			// aapt resource value: 0x7f07014f
			public const int func169 = 2131034447;
			
			// aapt resource value: 0x7f0700b7
			public const int func17 = 2131034295;
			
			// aapt resource value: 0x7f070150
			public const int func170 = 2131034448;
			
			// aapt resource value: 0x7f070151
			public const int func171 = 2131034449;
			
			// aapt resource value: 0x7f070152
			public const int func172 = 2131034450;
			
			// aapt resource value: 0x7f070153
			public const int func173 = 2131034451;
			
			// aapt resource value: 0x7f070154
			public const int func174 = 2131034452;
			
			// aapt resource value: 0x7f070155
			public const int func175 = 2131034453;
			
			// aapt resource value: 0x7f070156
			public const int func176 = 2131034454;
			
			// aapt resource value: 0x7f070157
			public const int func177 = 2131034455;
			
			// aapt resource value: 0x7f070158
			public const int func178 = 2131034456;
			
			// aapt resource value: 0x7f070159
			public const int func179 = 2131034457;
			
			// aapt resource value: 0x7f0700b8
			public const int func18 = 2131034296;
			
			// aapt resource value: 0x7f07015a
			public const int func180 = 2131034458;
			
			// aapt resource value: 0x7f07015b
			public const int func181 = 2131034459;
			
			// aapt resource value: 0x7f07015c
			public const int func182 = 2131034460;
			
			// aapt resource value: 0x7f07015d
			public const int func183 = 2131034461;
			
			// aapt resource value: 0x7f07015e
			public const int func184 = 2131034462;
			
			// aapt resource value: 0x7f07015f
			public const int func185 = 2131034463;
			
			// aapt resource value: 0x7f070160
			public const int func186 = 2131034464;
			
			// aapt resource value: 0x7f070161
			public const int func187 = 2131034465;
			
			// aapt resource value: 0x7f070162
			public const int func188 = 2131034466;
			
			// aapt resource value: 0x7f070163
			public const int func189 = 2131034467;
			
			// aapt resource value: 0x7f0700b9
			public const int func19 = 2131034297;
			
			// aapt resource value: 0x7f070164
			public const int func190 = 2131034468;
			
			// aapt resource value: 0x7f070165
			public const int func191 = 2131034469;
			
			// aapt resource value: 0x7f070166
			public const int func192 = 2131034470;
			
			// aapt resource value: 0x7f070167
			public const int func193 = 2131034471;
			
			// aapt resource value: 0x7f070168
			public const int func194 = 2131034472;
			
			// aapt resource value: 0x7f070169
			public const int func195 = 2131034473;
			
			// aapt resource value: 0x7f07016a
			public const int func196 = 2131034474;
			
			// aapt resource value: 0x7f07016b
			public const int func197 = 2131034475;
			
			// aapt resource value: 0x7f07016c
			public const int func198 = 2131034476;
			
			// aapt resource value: 0x7f07016d
			public const int func199 = 2131034477;
			
			// aapt resource value: 0x7f0700a8
			public const int func2 = 2131034280;
			
			// aapt resource value: 0x7f0700ba
			public const int func20 = 2131034298;
			
			// aapt resource value: 0x7f07016e
			public const int func200 = 2131034478;
			
			// aapt resource value: 0x7f07016f
			public const int func201 = 2131034479;
			
			// aapt resource value: 0x7f070170
			public const int func202 = 2131034480;
			
			// aapt resource value: 0x7f070171
			public const int func203 = 2131034481;
			
			// aapt resource value: 0x7f070172
			public const int func204 = 2131034482;
			
			// aapt resource value: 0x7f070173
			public const int func205 = 2131034483;
			
			// aapt resource value: 0x7f070174
			public const int func206 = 2131034484;
			
			// aapt resource value: 0x7f070175
			public const int func207 = 2131034485;
			
			// aapt resource value: 0x7f070176
			public const int func208 = 2131034486;
			
			// aapt resource value: 0x7f070177
			public const int func209 = 2131034487;
			
			// aapt resource value: 0x7f0700bb
			public const int func21 = 2131034299;
			
			// aapt resource value: 0x7f070178
			public const int func210 = 2131034488;
			
			// aapt resource value: 0x7f070179
			public const int func211 = 2131034489;
			
			// aapt resource value: 0x7f07017a
			public const int func212 = 2131034490;
			
			// aapt resource value: 0x7f07017b
			public const int func213 = 2131034491;
			
			// aapt resource value: 0x7f07017c
			public const int func214 = 2131034492;
			
			// aapt resource value: 0x7f07017d
			public const int func215 = 2131034493;
			
			// aapt resource value: 0x7f07017e
			public const int func216 = 2131034494;
			
			// aapt resource value: 0x7f07017f
			public const int func217 = 2131034495;
			
			// aapt resource value: 0x7f070180
			public const int func218 = 2131034496;
			
			// aapt resource value: 0x7f070181
			public const int func219 = 2131034497;
			
			// aapt resource value: 0x7f0700bc
			public const int func22 = 2131034300;
			
			// aapt resource value: 0x7f070182
			public const int func220 = 2131034498;
			
			// aapt resource value: 0x7f070183
			public const int func221 = 2131034499;
			
			// aapt resource value: 0x7f070184
			public const int func222 = 2131034500;
			
			// aapt resource value: 0x7f070185
			public const int func223 = 2131034501;
			
			// aapt resource value: 0x7f070186
			public const int func224 = 2131034502;
			
			// aapt resource value: 0x7f070187
			public const int func225 = 2131034503;
			
			// aapt resource value: 0x7f070188
			public const int func226 = 2131034504;
			
			// aapt resource value: 0x7f070189
			public const int func227 = 2131034505;
			
			// aapt resource value: 0x7f07018a
			public const int func228 = 2131034506;
			
			// aapt resource value: 0x7f07018b
			public const int func229 = 2131034507;
			
			// aapt resource value: 0x7f0700bd
			public const int func23 = 2131034301;
			
			// aapt resource value: 0x7f07018c
			public const int func230 = 2131034508;
			
			// aapt resource value: 0x7f07018d
			public const int func231 = 2131034509;
			
			// aapt resource value: 0x7f07018e
			public const int func232 = 2131034510;
			
			// aapt resource value: 0x7f07018f
			public const int func233 = 2131034511;
			
			// aapt resource value: 0x7f070190
			public const int func234 = 2131034512;
			
			// aapt resource value: 0x7f070191
			public const int func235 = 2131034513;
			
			// aapt resource value: 0x7f070192
			public const int func236 = 2131034514;
			
			// aapt resource value: 0x7f070193
			public const int func237 = 2131034515;
			
			// aapt resource value: 0x7f070194
			public const int func238 = 2131034516;
			
			// aapt resource value: 0x7f070195
			public const int func239 = 2131034517;
			
			// aapt resource value: 0x7f0700be
			public const int func24 = 2131034302;
			
			// aapt resource value: 0x7f070196
			public const int func240 = 2131034518;
			
			// aapt resource value: 0x7f070197
			public const int func241 = 2131034519;
			
			// aapt resource value: 0x7f070198
			public const int func242 = 2131034520;
			
			// aapt resource value: 0x7f070199
			public const int func243 = 2131034521;
			
			// aapt resource value: 0x7f07019a
			public const int func244 = 2131034522;
			
			// aapt resource value: 0x7f0700bf
			public const int func25 = 2131034303;
			
			// aapt resource value: 0x7f0700c0
			public const int func26 = 2131034304;
			
			// aapt resource value: 0x7f0700c1
			public const int func27 = 2131034305;
			
			// aapt resource value: 0x7f0700c2
			public const int func28 = 2131034306;
			
			// aapt resource value: 0x7f0700c3
			public const int func29 = 2131034307;
			
			// aapt resource value: 0x7f0700a9
			public const int func3 = 2131034281;
			
			// aapt resource value: 0x7f0700c4
			public const int func30 = 2131034308;
			
			// aapt resource value: 0x7f0700c5
			public const int func31 = 2131034309;
			
			// aapt resource value: 0x7f0700c6
			public const int func32 = 2131034310;
			
			// aapt resource value: 0x7f0700c7
			public const int func33 = 2131034311;
			
			// aapt resource value: 0x7f0700c8
			public const int func34 = 2131034312;
			
			// aapt resource value: 0x7f0700c9
			public const int func35 = 2131034313;
			
			// aapt resource value: 0x7f0700ca
			public const int func36 = 2131034314;
			
			// aapt resource value: 0x7f0700cb
			public const int func37 = 2131034315;
			
			// aapt resource value: 0x7f0700cc
			public const int func38 = 2131034316;
			
			// aapt resource value: 0x7f0700cd
			public const int func39 = 2131034317;
			
			// aapt resource value: 0x7f0700aa
			public const int func4 = 2131034282;
			
			// aapt resource value: 0x7f0700ce
			public const int func40 = 2131034318;
			
			// aapt resource value: 0x7f0700cf
			public const int func41 = 2131034319;
			
			// aapt resource value: 0x7f0700d0
			public const int func42 = 2131034320;
			
			// aapt resource value: 0x7f0700d1
			public const int func43 = 2131034321;
			
			// aapt resource value: 0x7f0700d2
			public const int func44 = 2131034322;
			
			// aapt resource value: 0x7f0700d3
			public const int func45 = 2131034323;
			
			// aapt resource value: 0x7f0700d4
			public const int func46 = 2131034324;
			
			// aapt resource value: 0x7f0700d5
			public const int func47 = 2131034325;
			
			// aapt resource value: 0x7f0700d6
			public const int func48 = 2131034326;
			
			// aapt resource value: 0x7f0700d7
			public const int func49 = 2131034327;
			
			// aapt resource value: 0x7f0700ab
			public const int func5 = 2131034283;
			
			// aapt resource value: 0x7f0700d8
			public const int func50 = 2131034328;
			
			// aapt resource value: 0x7f0700d9
			public const int func51 = 2131034329;
			
			// aapt resource value: 0x7f0700da
			public const int func52 = 2131034330;
			
			// aapt resource value: 0x7f0700db
			public const int func53 = 2131034331;
			
			// aapt resource value: 0x7f0700dc
			public const int func54 = 2131034332;
			
			// aapt resource value: 0x7f0700dd
			public const int func55 = 2131034333;
			
			// aapt resource value: 0x7f0700de
			public const int func56 = 2131034334;
			
			// aapt resource value: 0x7f0700df
			public const int func57 = 2131034335;
			
			// aapt resource value: 0x7f0700e0
			public const int func58 = 2131034336;
			
			// aapt resource value: 0x7f0700e1
			public const int func59 = 2131034337;
			
			// aapt resource value: 0x7f0700ac
			public const int func6 = 2131034284;
			
			// aapt resource value: 0x7f0700e2
			public const int func60 = 2131034338;
			
			// aapt resource value: 0x7f0700e3
			public const int func61 = 2131034339;
			
			// aapt resource value: 0x7f0700e4
			public const int func62 = 2131034340;
			
			// aapt resource value: 0x7f0700e5
			public const int func63 = 2131034341;
			
			// aapt resource value: 0x7f0700e6
			public const int func64 = 2131034342;
			
			// aapt resource value: 0x7f0700e7
			public const int func65 = 2131034343;
			
			// aapt resource value: 0x7f0700e8
			public const int func66 = 2131034344;
			
			// aapt resource value: 0x7f0700e9
			public const int func67 = 2131034345;
			
			// aapt resource value: 0x7f0700ea
			public const int func68 = 2131034346;
			
			// aapt resource value: 0x7f0700eb
			public const int func69 = 2131034347;
			
			// aapt resource value: 0x7f0700ad
			public const int func7 = 2131034285;
			
			// aapt resource value: 0x7f0700ec
			public const int func70 = 2131034348;
			
			// aapt resource value: 0x7f0700ed
			public const int func71 = 2131034349;
			
			// aapt resource value: 0x7f0700ee
			public const int func72 = 2131034350;
			
			// aapt resource value: 0x7f0700ef
			public const int func73 = 2131034351;
			
			// aapt resource value: 0x7f0700f0
			public const int func74 = 2131034352;
			
			// aapt resource value: 0x7f0700f1
			public const int func75 = 2131034353;
			
			// aapt resource value: 0x7f0700f2
			public const int func76 = 2131034354;
			
			// aapt resource value: 0x7f0700f3
			public const int func77 = 2131034355;
			
			// aapt resource value: 0x7f0700f4
			public const int func78 = 2131034356;
			
			// aapt resource value: 0x7f0700f5
			public const int func79 = 2131034357;
			
			// aapt resource value: 0x7f0700ae
			public const int func8 = 2131034286;
			
			// aapt resource value: 0x7f0700f6
			public const int func80 = 2131034358;
			
			// aapt resource value: 0x7f0700f7
			public const int func81 = 2131034359;
			
			// aapt resource value: 0x7f0700f8
			public const int func82 = 2131034360;
			
			// aapt resource value: 0x7f0700f9
			public const int func83 = 2131034361;
			
			// aapt resource value: 0x7f0700fa
			public const int func84 = 2131034362;
			
			// aapt resource value: 0x7f0700fb
			public const int func85 = 2131034363;
			
			// aapt resource value: 0x7f0700fc
			public const int func86 = 2131034364;
			
			// aapt resource value: 0x7f0700fd
			public const int func87 = 2131034365;
			
			// aapt resource value: 0x7f0700fe
			public const int func88 = 2131034366;
			
			// aapt resource value: 0x7f0700ff
			public const int func89 = 2131034367;
			
			// aapt resource value: 0x7f0700af
			public const int func9 = 2131034287;
			
			// aapt resource value: 0x7f070100
			public const int func90 = 2131034368;
			
			// aapt resource value: 0x7f070101
			public const int func91 = 2131034369;
			
			// aapt resource value: 0x7f070102
			public const int func92 = 2131034370;
			
			// aapt resource value: 0x7f070103
			public const int func93 = 2131034371;
			
			// aapt resource value: 0x7f070104
			public const int func94 = 2131034372;
			
			// aapt resource value: 0x7f070105
			public const int func95 = 2131034373;
			
			// aapt resource value: 0x7f070106
			public const int func96 = 2131034374;
			
			// aapt resource value: 0x7f070107
			public const int func97 = 2131034375;
			
			// aapt resource value: 0x7f070108
			public const int func98 = 2131034376;
			
			// aapt resource value: 0x7f070109
			public const int func99 = 2131034377;
			
			// aapt resource value: 0x7f07006e
			public const int msg_FactoryReset = 2131034222;
			
			// aapt resource value: 0x7f07006f
			public const int msg_FactoryResetConfirmation = 2131034223;
			
			// aapt resource value: 0x7f070071
			public const int msg_RoomErrorTitle = 2131034225;
			
			// aapt resource value: 0x7f070070
			public const int msg_RoomExists = 2131034224;
			
			// aapt resource value: 0x7f0701d5
			public const int onAir = 2131034581;
			
			// aapt resource value: 0x7f070069
			public const int settings_DeviceViewGrid = 2131034217;
			
			// aapt resource value: 0x7f07006a
			public const int settings_DeviceViewWheel = 2131034218;
			
			// aapt resource value: 0x7f070065
			public const int settings_EnglishLanguage = 2131034213;
			
			// aapt resource value: 0x7f070066
			public const int settings_EspanolLanguage = 2131034214;
			
			// aapt resource value: 0x7f070067
			public const int settings_FranciasLanguage = 2131034215;
			
			// aapt resource value: 0x7f070068
			public const int settings_NederlandsLanguage = 2131034216;
			
			// aapt resource value: 0x7f070064
			public const int settings_RestOfWorldRegion = 2131034212;
			
			// aapt resource value: 0x7f070063
			public const int settings_USRegion = 2131034211;
			
			// aapt resource value: 0x7f0700a1
			public const int txtButtonKeyDarkButton = 2131034273;
			
			// aapt resource value: 0x7f0700a2
			public const int txtButtonKeyLightButton = 2131034274;
			
			// aapt resource value: 0x7f0700a6
			public const int txtRemoteColorLabel = 2131034278;
			
			// aapt resource value: 0x7f0700a5
			public const int txtRemoteKeyColorLabel = 2131034277;
			
			// aapt resource value: 0x7f0700a4
			public const int txtRemoteNameLabel = 2131034276;
			
			// aapt resource value: 0x7f0700a3
			public const int txtRemoteShapesLabel = 2131034275;
			
			// aapt resource value: 0x7f07009f
			public const int txtRemouteAluminumButton = 2131034271;
			
			// aapt resource value: 0x7f07009e
			public const int txtRemouteDarkMetalButton = 2131034270;
			
			// aapt resource value: 0x7f0700a0
			public const int txtRemouteLightButton = 2131034272;
			
			// aapt resource value: 0x7f07006c
			public const int txt_ActiveDevice = 2131034220;
			
			// aapt resource value: 0x7f07005d
			public const int txt_AppearanceSettings = 2131034205;
			
			// aapt resource value: 0x7f07009b
			public const int txt_HomeScreenWidget = 2131034267;
			
			// aapt resource value: 0x7f0701a2
			public const int txt_KeyEditRemoveFunction = 2131034530;
			
			// aapt resource value: 0x7f070062
			public const int txt_LanguageLabel = 2131034210;
			
			// aapt resource value: 0x7f07007c
			public const int txt_More = 2131034236;
			
			// aapt resource value: 0x7f070061
			public const int txt_RegionLabel = 2131034209;
			
			// aapt resource value: 0x7f0701a4
			public const int txt_RegionLangSettings = 2131034532;
			
			// aapt resource value: 0x7f070060
			public const int txt_ResetSettings = 2131034208;
			
			// aapt resource value: 0x7f07005e
			public const int txt_SoundsSettings = 2131034206;
			
			// aapt resource value: 0x7f07005f
			public const int txt_WidgetSettings = 2131034207;
			
			// aapt resource value: 0x7f07006b
			public const int txt_WidgetStatusbar = 2131034219;
			
			// aapt resource value: 0x7f05026e
			public const int OEM_ID = 2131034734;
			
			// aapt resource value: 0x7f05026f
			public const int APP_Server_URL = 2131034735;
			
			// aapt resource value: 0x7f050270
			public const int Reporting_URL = 2131034736;
			
			// aapt resource value: 0x7f050271
			public const int PRODUCT_Code = 2131034737;
			
			// aapt resource value: 0x7f050272
			public const int Encryption_IV = 2131034738;
			
			// aapt resource value: 0x7f050273
			public const int NevoNotification_Notification = 2131034739;
			
			// aapt resource value: 0x7f050274
			public const int OnlineOEMId_Motorola = 2131034740;
			
			// aapt resource value: 0x7f050275
			public const int EPG_Server_URL = 2131034741;
			
			// aapt resource value: 0x7f050276
			public const int settings_CanadaRegion = 2131034742;
			
			// aapt resource value: 0x7f050277
			public const int ChanGuideFilter_MyChannels = 2131034743;
			
			// aapt resource value: 0x7f050278
			public const int ChanGuideFilter_Favorites = 2131034744;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public class Style {
			
			// aapt resource value: 0x7f060006
			public const int WidgetDefaultBackground = 2131230726;
			
			// aapt resource value: 0x7f060000
			public const int WidgetHomeBackground = 2131230720;
			
			// aapt resource value: 0x7f060003
			public const int WidgetMuteBackground = 2131230723;
			
			// aapt resource value: 0x7f060004
			public const int WidgetPauseBackground = 2131230724;
			
			// aapt resource value: 0x7f060005
			public const int WidgetPlayBackground = 2131230725;
			
			// aapt resource value: 0x7f060002
			public const int WidgetVolDownBackground = 2131230722;
			
			// aapt resource value: 0x7f060001
			public const int WidgetVolUpBackground = 2131230721;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public class Xml {
			
			// aapt resource value: 0x7f040000
			public const int nevo_screen_widget_info = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int nevo_mini_remote_widget_provider = 2130968577;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
