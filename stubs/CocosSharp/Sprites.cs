// Stand-in for CocosSharp (sprites, labels, textures, sprite frames, .plist sprite sheets under the content root). Host hooks: none.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace CocosSharp
{
    public class CCSprite : CCNode
    {
        CCSpriteFrame spriteFrame;

        public CCSprite()
        {
            AnchorPoint = CCPoint.AnchorMiddle;
        }

        public CCSprite(string fileName)
            : this(CCTextureCache.SharedTextureCache.AddImage(fileName), null, false)
        {
        }

        public CCSprite(CCSpriteFrame frame)
            : this()
        {
            SpriteFrame = frame;
        }

        // A null texture with a rect gives an empty container of the rect's size.
        public CCSprite(CCTexture2D texture, CCRect? texRectInPixels, bool rotated)
            : this()
        {
            // The rotated flag is ignored and the rect only sets ContentSize, unlike CocosSharp,
            // which also keeps the rect as the texture rect and draws that region rotated when the
            // flag is set.
            Texture = texture;
            ContentSize = texRectInPixels?.Size ?? texture?.Size ?? new CCSize();
        }

        internal CCTexture2D Texture { get; set; }

        // Setting it resets ContentSize to the frame's size (setting ContentSize afterwards stretches).
        public CCSpriteFrame SpriteFrame
        {
            get => spriteFrame;
            set
            {
                spriteFrame = value ?? throw new ArgumentNullException(nameof(value), "No sprite frame (missing asset?).");
                Texture = value.Texture;
                ContentSize = value.ContentSize;
            }
        }

        public CCBlendFunc BlendFunc { get; set; }
        public bool FlipX { get; set; }
    }

    public class CCLabelTtf : CCSprite
    {
        readonly float fontSize;
        string text = "";

        public CCLabelTtf(string text, string fontName, float fontSize)
        {
            FontName = fontName;
            this.fontSize = fontSize;
            Text = text;
        }

        internal string FontName { get; }

        // ContentSize follows the text: length * fontSize * 0.6 by fontSize.
        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                // This is an estimate from the character count, unlike CocosSharp, which measures
                // the rendered text in the named font, so FontName has no effect on the size here.
                ContentSize = new CCSize(text.Length * fontSize * 0.6f, fontSize);
            }
        }

        public CCTextAlignment HorizontalAlignment { get; set; }
        public CCVerticalTextAlignment VerticalAlignment { get; set; }
    }

    public class CCTexture2D
    {
        // path: relative to the content root, ".png" is appended when it has no extension.
        internal CCTexture2D(string path)
        {
            Name = path;
            string file = Path.Combine(AppContext.BaseDirectory, CCApplication.ContentRoot, Path.HasExtension(path) ? path : path + ".png");
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("Texture not found: " + file, file);
            }
            var header = new byte[24];
            using (var stream = File.OpenRead(file))
            {
                // Only the PNG signature and size header are read and no pixel data is loaded,
                // unlike CocosSharp, which decodes the image into a texture.
                if (stream.Read(header, 0, 24) < 24 || header[1] != 'P' || header[2] != 'N' || header[3] != 'G')
                {
                    throw new InvalidDataException("Not a PNG file: " + file);
                }
            }
            // IHDR: width and height, big-endian, at bytes 16 and 20.
            Size = new CCSize(ReadInt(header, 16), ReadInt(header, 20));
        }

        static int ReadInt(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];

        internal string Name { get; }
        internal CCSize Size { get; }
    }

    public class CCTextureCache
    {
        readonly Dictionary<string, CCTexture2D> textures = new Dictionary<string, CCTexture2D>();

        public static CCTextureCache SharedTextureCache { get; } = new CCTextureCache();

        // Cached by the path without extension.
        public CCTexture2D AddImage(string fileImage)
        {
            string key = fileImage.Replace('\\', '/');
            if (Path.GetExtension(key).Equals(".png", StringComparison.OrdinalIgnoreCase))
            {
                key = key.Substring(0, key.Length - 4);
            }
            lock (textures)
            {
                if (!textures.TryGetValue(key, out var texture))
                {
                    texture = new CCTexture2D(key);
                    textures[key] = texture;
                }
                return texture;
            }
        }
    }

    public class CCSpriteFrame
    {
        internal CCSpriteFrame(CCTexture2D texture, CCRect rect, string name)
        {
            Texture = texture;
            TextureRectInPixels = rect;
            TextureFilename = name;
        }

        public CCTexture2D Texture { get; }
        public CCRect TextureRectInPixels { get; }
        public CCSize ContentSize => TextureRectInPixels.Size;

        // The frame's key in the .plist, e.g. "Protagonist_1.png".
        public string TextureFilename { get; }
    }

    public class CCSpriteSheet
    {
        // plistFileName: relative to the content root. Frames keep the plist order.
        public CCSpriteSheet(string plistFileName)
        {
            string file = Path.Combine(AppContext.BaseDirectory, CCApplication.ContentRoot, plistFileName);
            XElement root;
            using (var reader = XmlReader.Create(file, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
            {
                root = XDocument.Load(reader).Root.Element("dict");
            }
            var dict = Pairs(root).ToDictionary(p => p.Key, p => p.Value);
            string textureName = dict.TryGetValue("metadata", out var meta)
                ? Pairs(meta).Where(p => p.Key == "textureFileName").Select(p => p.Value.Value).FirstOrDefault()
                : null;
            string dir = Path.GetDirectoryName(plistFileName.Replace('\\', '/')) ?? "";
            string texturePath = textureName != null
                ? Path.Combine(dir, textureName)
                : Path.Combine(dir, Path.GetFileNameWithoutExtension(plistFileName));
            Texture = CCTextureCache.SharedTextureCache.AddImage(texturePath);
            Frames = new List<CCSpriteFrame>();
            foreach (var frame in Pairs(dict["frames"]))
            {
                var values = Pairs(frame.Value).ToDictionary(p => p.Key, p => p.Value.Value);
                // Only the "frame" rectangle is read; rotated, offset and source-size entries are
                // ignored, unlike CocosSharp, which applies rotation and trim offsets from the
                // plist.
                var n = Numbers(values["frame"]);
                Frames.Add(new CCSpriteFrame(Texture, new CCRect(n[0], n[1], n[2], n[3]), frame.Key));
            }
        }

        internal CCTexture2D Texture { get; }
        public List<CCSpriteFrame> Frames { get; }

        static IEnumerable<KeyValuePair<string, XElement>> Pairs(XElement dict)
        {
            XElement key = null;
            foreach (var element in dict.Elements())
            {
                if (element.Name == "key")
                {
                    key = element;
                }
                else if (key != null)
                {
                    yield return new KeyValuePair<string, XElement>(key.Value, element);
                    key = null;
                }
            }
        }

        // "{{x,y},{w,h}}" -> x, y, w, h
        static float[] Numbers(string s) => s.Split(new[] { '{', '}', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray();
    }
}
