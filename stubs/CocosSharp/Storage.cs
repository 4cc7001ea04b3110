// Stand-in for CocosSharp (CCUserDefault in a file). Host hooks: the file is UserDefault.xml in $FIREFIRE_DATA, else in LocalApplicationData/FireFire.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CocosSharp
{
    public class CCUserDefault
    {
        static readonly object sync = new object();
        static CCUserDefault shared;
        readonly Dictionary<string, string> values = new Dictionary<string, string>();
        readonly string file;

        CCUserDefault()
        {
            string dir = Environment.GetEnvironmentVariable("FIREFIRE_DATA");
            if (string.IsNullOrEmpty(dir))
            {
                dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "FireFire");
            }
            file = Path.Combine(dir, "UserDefault.xml");
            if (File.Exists(file))
            {
                foreach (var entry in XDocument.Load(file).Root.Elements("entry"))
                {
                    values[(string)entry.Attribute("key")] = (string)entry.Attribute("value");
                }
            }
        }

        // Read at first use.
        public static CCUserDefault SharedUserDefault
        {
            get
            {
                lock (sync)
                {
                    return shared ??= new CCUserDefault();
                }
            }
        }

        public bool GetBoolForKey(string key, bool defaultValue)
        {
            lock (sync)
            {
                return values.TryGetValue(key, out var s) && bool.TryParse(s, out var b) ? b : defaultValue;
            }
        }

        public string GetStringForKey(string key, string defaultValue)
        {
            lock (sync)
            {
                return values.TryGetValue(key, out var s) ? s : defaultValue;
            }
        }

        public void SetBoolForKey(string key, bool value) => SetStringForKey(key, value ? "true" : "false");

        public void SetStringForKey(string key, string value)
        {
            lock (sync)
            {
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
            }
        }

        // Writes the values to the file.
        public void Flush()
        {
            lock (sync)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                new XDocument(new XElement("userDefault",
                    values.Select(p => new XElement("entry", new XAttribute("key", p.Key), new XAttribute("value", p.Value))))).Save(file);
            }
        }
    }
}
