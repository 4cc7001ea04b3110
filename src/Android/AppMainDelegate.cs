/*
 * Acts as the CocosSharp application delegate. At launch it sets the content folder and design
 * resolution, gives the window to LevelManager and starts the main menu scene. When the app leaves
 * or returns to the foreground, it pauses or resumes the engine, the background music and the
 * tracked OsSound players.
 */
using CocosSharp;
using CocosDenshion;
using FireFire.UI;
using Android.Content.Res;
using Android.Graphics;


namespace FireFire.Main
{
    public class AppMainDelegate : CCApplicationDelegate
    {

        public AppMainDelegate()
        {
            
        }

        public override void ApplicationDidFinishLaunching(CCApplication application, CCWindow mainWindow)
        {
            application.PreferMultiSampling = false;                      
            application.ContentRootDirectory = "Content"; 

           CCSize size = mainWindow.WindowSizeInPixels;
           // The design resolution is the window's own pixel size, so at launch one design unit is
           // one pixel.
           CCScene.SetDefaultDesignResolution(size.Width, size.Height, CCSceneResolutionPolicy.FixedHeight);

            // This is stored before the first scene runs, so code reached from the menu can
            // already read LevelManager.Instance.MainWindow.
            LevelManager.Instance.MainWindow = mainWindow;
            mainWindow.RunWithScene(MainMenuLayer.GetScene(mainWindow));
        }

        public override void ApplicationDidEnterBackground(CCApplication application)
        {
            application.Paused = true;

            // We don't need to hear background music in the background

            // and stop all sounds
            CCSimpleAudioEngine.SharedEngine.PauseBackgroundMusic();
            // This reaches only players still in OsSound's list: those started with Play and not
            // yet completed or stopped.
            OsSound.SetPausedAll(true);
        }

        public override void ApplicationWillEnterForeground(CCApplication application)
        {
            application.Paused = false;
            
            // Resume the background music again
            CCSimpleAudioEngine.SharedEngine.ResumeBackgroundMusic();
            // Each tracked player is resumed through SetPaused(false), which calls Start on its
            // MediaPlayer.
            OsSound.SetPausedAll(false);
        }
            
    }

}
