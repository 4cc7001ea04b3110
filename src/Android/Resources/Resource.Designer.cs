#pragma warning disable 1591

namespace FireFire {
	
	
	/// <summary>
	///  Class containing all the compiled resources, including Views, Strings, and Layouts.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
		}
		
		public partial class Attribute {
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int icon = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int splash = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int splash_centered = 2130837506;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7f070003
			public const int btnInputNameReady = 2131165187;
			
			// aapt resource value: 0x7f070002
			public const int cbLocation = 2131165186;
			
			// aapt resource value: 0x7f070005
			public const int imageView1 = 2131165189;
			
			// aapt resource value: 0x7f070004
			public const int myButton = 2131165188;
			
			// aapt resource value: 0x7f070001
			public const int tbUserName = 2131165185;
			
			// aapt resource value: 0x7f070000
			public const int tvScoreInfo = 2131165184;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f030000
			public const int HighScoreInput = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int Main = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int Splash = 2130903042;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Raw {
			
			// aapt resource value: 0x7f040000
			public const int Donner_1 = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int Donner_2 = 2130968577;
			
			// aapt resource value: 0x7f040002
			public const int ElvisRadio1 = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int ElvisRadio2 = 2130968579;
			
			// aapt resource value: 0x7f040004
			public const int ElvisRadio3 = 2130968580;
			
			// aapt resource value: 0x7f040005
			public const int Game_over = 2130968581;
			
			// aapt resource value: 0x7f040006
			public const int Guitar1 = 2130968582;
			
			// aapt resource value: 0x7f040007
			public const int Guitar2 = 2130968583;
			
			// aapt resource value: 0x7f040008
			public const int GuitarBreak = 2130968584;
			
			// aapt resource value: 0x7f040009
			public const int Hintergrund_01 = 2130968585;
			
			// aapt resource value: 0x7f04000a
			public const int Hintergrund_02 = 2130968586;
			
			// aapt resource value: 0x7f04000b
			public const int Hintergrund_03 = 2130968587;
			
			// aapt resource value: 0x7f04000c
			public const int Hintergrund_04 = 2130968588;
			
			// aapt resource value: 0x7f04000d
			public const int Hintergrund_05 = 2130968589;
			
			// aapt resource value: 0x7f04000e
			public const int MelonExplode = 2130968590;
			
			// aapt resource value: 0x7f04000f
			public const int MelonTouch = 2130968591;
			
			// aapt resource value: 0x7f040010
			public const int PlaneFly = 2130968592;
			
			// aapt resource value: 0x7f040011
			public const int Rain = 2130968593;
			
			// aapt resource value: 0x7f040012
			public const int TimDamTimDam = 2130968594;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f050001
			public const int app_name = 2131034113;

			// aapt resource value: 0x7f050000
			public const int hello = 2131034112;
			
			// aapt resource value: 0x7f050002
			public const int str_EnterName = 2131034114;

			// aapt resource value: 0x7f050004
			public const int str_Ready = 2131034116;
			
			// aapt resource value: 0x7f050005
			public const int str_Score = 2131034117;
			
			// aapt resource value: 0x7f050003
			public const int str_TellLocation = 2131034115;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public partial class Style {
			
			// aapt resource value: 0x7f060000
			public const int Theme_Splash = 2131099648;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
