#pragma warning disable 1591

namespace PriteLix.Engagement.ClientApp {
	
	
	/// <summary>
	///  Defines resource identifiers for applications that are part of the device OS.
	///  
	///  This class is allocated at compile time by the Xamarin Android callable Task:
	///  `Xamarin.Android.Build.Tasks.ResourceDesigner`.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
			global::Gcm.Client.Resource.String.library_name = 2131034114;
			global::PCLCrypto.Resource.String.ApplicationName = 2131034113;
			global::PCLCrypto.Resource.String.Hello = 2131034112;
		}
		
		public partial class Attribute {
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public partial class Color {
			
			// aapt resource value: 0xff38a700
			public const int AppBackground = 2131165186;
			
			// aapt resource value: 0xff191919
			public const int DarkBackground = 2131165184;
			
			// aapt resource value: 0xfff3f3f3
			public const int WhiteBackground = 2131165185;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int BlankTile = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int gc_overlay_spinner = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int Icon = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int PageHeading_Default = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int rounded_corners = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int spinner_1 = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int spinner_10 = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int spinner_11 = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int spinner_12 = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int spinner_2 = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int spinner_3 = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int spinner_4 = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int spinner_5 = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int spinner_6 = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int spinner_7 = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int spinner_8 = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int spinner_9 = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int Splash = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int SplashCentered = 2130837522;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7f040004
			public const int LaunchPadGridItemImage = 2131296260;
			
			// aapt resource value: 0x7f04000a
			public const int SignIn_Button = 2131296266;
			
			// aapt resource value: 0x7f040001
			public const int SignIn_Message = 2131296257;
			
			// aapt resource value: 0x7f040009
			public const int SignIn_Password = 2131296265;
			
			// aapt resource value: 0x7f040008
			public const int SignIn_Username = 2131296264;
			
			// aapt resource value: 0x7f04000b
			public const int WebActivityWebView = 2131296267;
			
			// aapt resource value: 0x7f040000
			public const int downloading_banner = 2131296256;
			
			// aapt resource value: 0x7f040002
			public const int launch_pad_banner = 2131296258;
			
			// aapt resource value: 0x7f040003
			public const int launch_pad_table_layout = 2131296259;
			
			// aapt resource value: 0x7f04000c
			public const int menu = 2131296268;
			
			// aapt resource value: 0x7f040005
			public const int modal_alert_container = 2131296261;
			
			// aapt resource value: 0x7f040006
			public const int modal_overlay_container = 2131296262;
			
			// aapt resource value: 0x7f040007
			public const int sign_in_banner = 2131296263;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f030000
			public const int DownloadingLayout = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int LaunchPad = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int LaunchPadGridItem = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int modal_alert_container = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int modal_overlay_container = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int SignInLayout = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int WebActivityLayout = 2130903046;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Menu {
			
			// aapt resource value: 0x7f090000
			public const int MyMenu = 2131230720;
			
			static Menu() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public partial class Raw {
			
			// aapt resource value: 0x7f050000
			public const int amazon_gc_prototype = 2130968576;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f060001
			public const int ApplicationName = 2131034113;
			
			// aapt resource value: 0x7f060000
			public const int Hello = 2131034112;
			
			// aapt resource value: 0x7f060002
			public const int library_name = 2131034114;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public partial class Style {
			
			// aapt resource value: 0x7f070001
			public const int GCAlert = 2131099649;
			
			// aapt resource value: 0x7f070000
			public const int GCOverlay = 2131099648;
			
			// aapt resource value: 0x7f070002
			public const int Theme_Splash = 2131099650;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
