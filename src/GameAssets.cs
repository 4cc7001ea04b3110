/*
 * Central lookup for the sprite frames of the game's packed textures. The sheets are loaded once
 * as static fields, the static constructor puts the matching images into the shared texture cache,
 * and every getter searches a sheet's frame list by file name. Exact-name getters use Find and
 * yield null when no frame matches. Prefix getters use FindAll and yield an empty list instead.
 * GetFont builds a character map from the same frames that digit and letter sprites draw from.
 */
using System;
using System.Collections.Generic;
using CocosDenshion;
using CocosSharp;

namespace FireFire
{
    public class GameAssets
    {
        public static readonly CCSpriteSheet Movables = new CCSpriteSheet("Objects/Movable/Movables.plist");
        public static readonly CCSpriteSheet BuildItems = new CCSpriteSheet("Objects/Buildings/BuildItems.plist");
        public static readonly CCSpriteSheet Windows = new CCSpriteSheet("Objects/Buildings/Windows.plist");
        /// <summary>
        /// Fonts is the same sheet object as Movables, so font frames come from the movable
        /// texture, and GetFontChar finds the same frames by searching Movables.
        /// </summary>
        public static readonly CCSpriteSheet Fonts = Movables;


       	/// <summary>
       	/// Static field initializers run before this body, so the sheets already exist when their
       	/// images are added to the cache; WorldPack has no static sheet and is loaded through
       	/// GetWorldPack.
       	/// </summary>
       	static GameAssets()
		{
			CCTextureCache.SharedTextureCache.AddImage("Objects/Movable/Movables");
			CCTextureCache.SharedTextureCache.AddImage("Objects/World/WorldPack");
			CCTextureCache.SharedTextureCache.AddImage("Objects/Buildings/BuildItems");
			CCTextureCache.SharedTextureCache.AddImage("Objects/Buildings/Windows");
		}

		#region Movable

		public static CCSpriteFrame GetFrameFromMovables(string fullName)
		{
			return Movables.Frames.Find (x => x.TextureFilename.Equals(fullName)); 
		}

		public static List<CCSpriteFrame> GetFrames(string startOfName)
		{
			return Movables.Frames.FindAll (x => x.TextureFilename.StartsWith(startOfName)); 
		}

		public static CCSpriteFrame Funken {get{ return Movables.Frames.Find (x => x.TextureFilename.Equals("FunkenRund.png")); }}

		public static CCSpriteFrame Protagonist {get{ return Movables.Frames.Find (x => x.TextureFilename.Equals("Protagonist_1.png")); }}

		public static List<CCSpriteFrame> Protagonisten() { return Movables.Frames.FindAll (x => x.TextureFilename.StartsWith("Protagonist_")); }
		public static CCSpriteFrame ProtagonistTot {get{ return Movables.Frames.Find (x => x.TextureFilename.Equals("ProtagonistTot.png")); }}
		public static CCSpriteFrame ProtagonistGeist {get{ return Movables.Frames.Find (x => x.TextureFilename.Equals("ProtagonistGeist.png")); }}
		public static CCSpriteFrame BlutLache {get{ return Movables.Frames.Find (x => x.TextureFilename.Equals("Blut1.png")); }}

        public static CCSpriteFrame GetItem(string nameOfItem) { return GetFrameFromMovables(nameOfItem + ".png"); }

        public static CCSpriteSheet GetWorldPack()
        {
            // Each call parses the list again and returns a new sheet, so a caller that needs
            // several frames reuses one result, as LevelBackground does.
            return new CCSpriteSheet("Objects/World/WorldPack.plist");
		}

		public static CCSpriteFrame GetFrom(CCSpriteSheet pack, string name)
		{
			return pack.Frames.Find (x => x.TextureFilename.Equals(name + ".png")); 
		}

		#endregion

		#region Buildings
  		
		public static CCSpriteFrame GetBuildItem(string nameOfItem)
		{
			return BuildItems.Frames.Find (x => x.TextureFilename.Equals(nameOfItem+".png")); 
		}

		public static List<CCSpriteFrame> GetOrnamente()
		{
			return BuildItems.Frames.FindAll (x => x.TextureFilename.StartsWith("Ornament")); 
  		}

		public static List<CCSpriteFrame> GetWindows(string typName) { return Windows.Frames.FindAll(x => x.TextureFilename.StartsWith("Window-" + typName)); }

		public static CCSpriteFrame GetWindowBroken(string typName)
		{
			string name = string.Format("WindowBroken-{0}.png", typName);
			return Windows.Frames.Find(x => x.TextureFilename.Equals(name));
		}
		#endregion

		#region Fonts

		public static Dictionary<char, CCSpriteFrame> GetFont(string nameOfFont)
		{
			var result = new Dictionary<char, CCSpriteFrame>();
			var hits = Fonts.Frames.FindAll (x => x.TextureFilename.StartsWith(nameOfFont));
			string letter;
			foreach (var item in hits) 
			{
				try
				{
					// The character comes from what is left after removing the font prefix with
					// its dash and the extension, e.g. "gold-7.png" gives "7".
					letter = item.TextureFilename.Replace(nameOfFont + "-", string.Empty).Replace(".png", string.Empty);
					if(string.IsNullOrEmpty(letter))
						continue;
					
					// Longer names are special: "frage" becomes "?", and a leading underscore is
					// dropped and the rest lowercased, so "gold-_A.png" maps to 'a'; any other
					// longer name keys on its first character.
					if(letter.Length > 1)
					{
						switch (letter) 
						{
						case "frage":
							letter = "?";
							break;
						}
						if(letter.StartsWith("_"))
							letter = letter.Substring(1).ToLowerInvariant();
					}

                    // When two frames yield the same character, the first one found wins.
                    if(!result.ContainsKey(letter[0]))
						result.Add(letter[0], item);
				}
				catch{}
		 	}
			return result;
		}

		public static CCSpriteFrame GetFontChar(char sign, string nameOfFont)
		{
			return Movables.Frames.Find (x => x.TextureFilename.Equals(nameOfFont+"-"+sign+".png"));
		}

		#endregion
	}
}
