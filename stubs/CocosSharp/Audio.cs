// Stand-in for CocosSharp (CocosDenshion audio: plays nothing, keeps the state). Host hooks: CCSimpleAudioEngine.LastEffect, EffectsPlayed, BackgroundMusicPaused.
namespace CocosDenshion
{
    public class CCSimpleAudioEngine
    {
        public static CCSimpleAudioEngine SharedEngine { get; } = new CCSimpleAudioEngine();

        public bool BackgroundMusicPaused { get; private set; }
        public string LastEffect { get; private set; }
        public int EffectsPlayed { get; private set; }

        public void PauseBackgroundMusic() => BackgroundMusicPaused = true;

        public void ResumeBackgroundMusic() => BackgroundMusicPaused = false;

        // Plays nothing; returns an effect id.
        public int PlayEffect(string path)
        {
            lock (this)
            {
                LastEffect = path;
                return ++EffectsPlayed;
            }
        }
    }
}
