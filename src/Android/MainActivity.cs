/*
 * Launcher activity that hosts the CocosSharp game. OnCreate registers the activity with
 * GameController, creates a CCApplication driven by AppMainDelegate, shows its Android view and
 * starts the game. Because keyboard, orientation and screen-size changes are declared as handled,
 * the activity is not recreated when they occur.
 */
using Android.App;
using Android.Runtime;
using Android.Widget;
using Android.OS;
using Android.Content.PM;
using CocosSharp;
using FireFire.Main;

namespace FireFire
{
    [Activity(Label = "Fire!-Fire!",
        MainLauncher = true,
        AlwaysRetainTaskState = true,
        Icon = "@drawable/icon",
        Theme="@style/Theme.Splash",
        LaunchMode = LaunchMode.SingleInstance,
        ScreenOrientation=ScreenOrientation.Portrait,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class MainActivity : Microsoft.Xna.Framework.AndroidGameActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Assigned before the game starts, so the delegate, sounds and dialogs reached through
            // GameController have an activity to use.
            GameController.MainActivity = this;
            var application = new CCApplication(true, null); 
            application.ApplicationDelegate = new AppMainDelegate();
            this.SetContentView(application.AndroidContentView);
            application.StartGame();
        }
        
      }
}
