// Stand-in for CocosSharp (CocosDenshion audio: plays nothing, keeps the state). Host hook: CCSimpleAudioEngine.BackgroundMusicPaused.
namespace CocosDenshion
{
    public class CCSimpleAudioEngine
    {
        public static CCSimpleAudioEngine SharedEngine { get; } = new CCSimpleAudioEngine();

        public bool BackgroundMusicPaused { get; private set; }

        public void PauseBackgroundMusic() => BackgroundMusicPaused = true;

        public void ResumeBackgroundMusic() => BackgroundMusicPaused = false;

        // No audio device: the effect is not played.
        public void PlayEffect(string path)
        {
        }
    }
}
