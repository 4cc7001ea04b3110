using CocosSharp;

namespace FireFire.UI
{
    /// <summary>
    /// Die Beschriftungen der Bildschirme aus dem UI-Sprite-Sheet.
    /// </summary>
    public static class UiAssets
    {
        static readonly CCSpriteSheet UiSheet = new CCSpriteSheet("UiElements/UiSheet.plist");

        public static CCSpriteFrame GetUiSpriteFrame(string name)
        {
            // The frame is matched by name plus ".png". List.Find yields null when no frame
            // matches.
            return UiSheet.Frames.Find(x => x.TextureFilename.Equals(name + ".png"));
        }
    }
}
