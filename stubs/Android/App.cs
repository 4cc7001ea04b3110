// Stand-in for Xamarin.Android (Android.App, Android.Content, Android.Content.PM, Android.Content.Res, Android.OS, Android.Runtime): the activity stack of one device. Host hooks: Activity.Launch(Type), Activity.Top, activity.Pause(), activity.Resume(), activity.ContentView, Process.KillProcess(own pid) ends the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Ok,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public string Icon { get; set; }
        public bool MainLauncher { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public class Activity : Context
    {
        static readonly List<Activity> stack = new List<Activity>();

        public static Activity Top
        {
            get { return stack.Count == 0 ? null : stack[stack.Count - 1]; }
        }

        public static Activity Launch(Type activityType)
        {
            return Create(activityType, new Intent(null, activityType));
        }

        /// <summary>
        /// OnCreate and OnResume run at once, one after the other, on the caller's thread; Android
        /// posts them later and runs OnStart between them.
        /// </summary>
        static Activity Create(Type activityType, Intent intent)
        {
            var activity = (Activity)Activator.CreateInstance(activityType);
            activity.Intent = intent;
            stack.Add(activity);
            activity.OnCreate(null);
            activity.OnResume();
            return activity;
        }

        public Intent Intent { get; private set; }
        public PackageManager PackageManager { get; } = new PackageManager();
        public View ContentView { get; private set; }
        internal Result ResultCode { get; private set; }

        public void Pause()
        {
            OnPause();
        }

        public void Resume()
        {
            OnResume();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        public void SetContentView(View view)
        {
            ContentView = view;
        }

        public void SetContentView(int layoutResId)
        {
            ContentView = LayoutFiles.Inflate(layoutResId, GetType().Assembly);
        }

        public T FindViewById<T>(int id) where T : View
        {
            var found = Find(ContentView, id);
            return found == null ? null : (T)found;
        }

        static View Find(View view, int id)
        {
            if (view == null || view.Id == id)
            {
                return view;
            }
            var group = view as ViewGroup;
            return group == null ? null : group.Children.Select(c => Find(c, id)).FirstOrDefault(v => v != null);
        }

        public void StartActivity(Intent intent)
        {
            // An intent without an activity class, such as one built from an action and a Uri,
            // only writes a console line here; Android would start a matching app or throw
            // ActivityNotFoundException.
            if (intent.ActivityType == null)
            {
                Console.WriteLine("No activity found to handle Intent { act=" + intent.Action + " dat=" + intent.Data + " }");
                return;
            }
            var attribute = intent.ActivityType.GetCustomAttribute<ActivityAttribute>();
            var running = stack.LastOrDefault(a => a.GetType() == intent.ActivityType);
            // A SingleInstance activity already on the stack is moved to the top and resumed with
            // its old Intent; Android would also hand it the new intent through OnNewIntent.
            if (running != null && attribute != null && attribute.LaunchMode == LaunchMode.SingleInstance)
            {
                if (running != Top)
                {
                    Top.Pause();
                    stack.Remove(running);
                    stack.Add(running);
                    running.Resume();
                }
                return;
            }
            Top?.Pause();
            Create(intent.ActivityType, intent);
        }

        /// <summary>
        /// requestCode and options are ignored here, and no result comes back; Android later calls
        /// OnActivityResult.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode, Bundle options)
        {
            StartActivity(intent);
        }

        public object GetSystemService(string name)
        {
            return name == LocationService ? new Android.Locations.LocationManager() : null;
        }

        public void SetResult(Result resultCode)
        {
            ResultCode = resultCode;
        }

        /// <summary>
        /// Removes the activity at once; Android finishes it later and calls OnStop and OnDestroy.
        /// </summary>
        public void Finish()
        {
            bool wasTop = this == Top;
            if (wasTop)
            {
                Pause();
            }
            stack.Remove(this);
            if (wasTop)
            {
                Top?.Resume();
            }
        }
    }

    // Reads Resources/layout/<Name>.axml (beside the program) into views, names and ids from the game's Resource class.
    static class LayoutFiles
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        public static View Inflate(int layoutId, Assembly preferred)
        {
            var resource = new[] { preferred }.Concat(AppDomain.CurrentDomain.GetAssemblies())
                .SelectMany(Types).First(t => t.Name == "Resource" && new[] { "Layout", "Id", "String" }.All(n => t.GetNestedType(n) != null));
            string name = Constants(resource.GetNestedType("Layout")).First(p => p.Value == layoutId).Key;
            var ids = Constants(resource.GetNestedType("Id"));
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            var strings = Directory.GetFiles(Path.Combine(dir, "values"), "*.xml")
                .SelectMany(f => XDocument.Load(f).Root.Elements("string"))
                .ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
            return Build(XDocument.Load(Path.Combine(dir, "layout", name + ".axml")).Root, ids, strings);
        }

        static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        static Dictionary<string, int> Constants(Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int))
                .ToDictionary(f => f.Name, f => (int)f.GetValue(null));
        }

        /// <summary>
        /// Any element name not listed here becomes a bare View, and only android:id and
        /// android:text are read, so sizes and margins have no effect, unlike Android inflation.
        /// </summary>
        static View Build(XElement element, Dictionary<string, int> ids, Dictionary<string, string> strings)
        {
            View view;
            switch (element.Name.LocalName)
            {
                case "LinearLayout":
                case "RelativeLayout":
                case "FrameLayout": view = new ViewGroup(); break;
                case "TextView": view = new TextView(); break;
                case "EditText": view = new EditText(); break;
                case "Button": view = new Button(); break;
                case "CheckBox": view = new CheckBox(); break;
                default: view = new View(); break;
            }
            string id = (string)element.Attribute(android + "id");
            if (id != null)
            {
                view.Id = ids[id.Substring(id.IndexOf('/') + 1)];
            }
            string text = (string)element.Attribute(android + "text");
            if (text != null && view is TextView textView)
            {
                textView.Text = text.StartsWith("@string/") ? strings[text.Substring(8)] : text;
            }
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                {
                    group.Children.Add(Build(child, ids, strings));
                }
            }
            return view;
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string LocationService = "location";
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        readonly Dictionary<string, Bundle> extras = new Dictionary<string, Bundle>();
        internal Type ActivityType { get; }
        internal string Action { get; }
        internal Android.Net.Uri Data { get; private set; }

        public Intent(Context packageContext, Type activityType)
        {
            ActivityType = activityType;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>
        /// The component is ignored here, unlike Android, where it selects the class to start.
        /// </summary>
        public Intent SetComponent(ComponentName component)
        {
            return this;
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent PutExtra(string name, Bundle value)
        {
            extras[name] = value;
            return this;
        }

        public Bundle GetBundleExtra(string name)
        {
            return extras.TryGetValue(name, out var value) ? value : null;
        }
    }

    public class ComponentName
    {
        public ComponentName(string packageName, string className)
        {
        }
    }
}

namespace Android.Content.PM
{
    // No app store on this device.
    public class PackageManager
    {
        public Intent GetLaunchIntentForPackage(string packageName)
        {
            return null;
        }
    }

    public enum LaunchMode
    {
        SingleInstance = 3, // 0 is the standard mode, the default of [Activity]
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 1,
        KeyboardHidden = 2,
        Orientation = 4,
        ScreenSize = 8,
    }
}

namespace Android.Content.Res
{
    static class NamespaceMarker
    {
    }
}

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public void PutInt(string key, int value)
        {
            ints[key] = value;
        }

        public int GetInt(string key)
        {
            return ints.TryGetValue(key, out int value) ? value : 0;
        }
    }

    public static class Process
    {
        public static int MyPid()
        {
            return Environment.ProcessId;
        }

        public static void KillProcess(int pid)
        {
            if (pid == Environment.ProcessId)
            {
                Environment.Exit(0);
            }
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}
