// Stand-in for what Android knows of an installed package: the manifest beside the app assembly
// (<appdir>/Droid/Properties/AndroidManifest.xml), its classes, its generated Resource class and its resource files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.App
{
    internal static class AppPackage
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static Assembly assembly;
        static XElement manifest;
        static Dictionary<(string, string), int> ids;
        static Dictionary<int, (string Type, string Name)> names;

        /// <summary>The app assembly: the one given to StartApplication, else the loaded one holding an [Application] class.</summary>
        public static Assembly Assembly
        {
            get
            {
                if (assembly == null)
                    assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => !a.IsDynamic && Types(a).Any(t => t.IsDefined(typeof(ApplicationAttribute), false)));
                return assembly;
            }
        }

        public static void Load(Assembly app)
        {
            assembly = app;
            manifest = null;
            ids = null;
            names = null;
        }

        public static string Directory => Assembly == null ? AppContext.BaseDirectory : Path.GetDirectoryName(Assembly.Location);

        /// <summary>
        /// The app's personal folder, GetFolderPath(Personal) as the app's own code reads it, created when missing
        /// (Android creates an app's files folder at install; .NET on Linux gives "" for a missing one).
        /// </summary>
        public static string PersonalFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);

        public static string ResourcesDirectory => Path.Combine(Directory, "Droid", "Resources");

        static XElement Manifest
        {
            get
            {
                if (manifest == null)
                {
                    var path = Path.Combine(Directory, "Droid", "Properties", "AndroidManifest.xml");
                    manifest = File.Exists(path) ? XDocument.Load(path).Root : new XElement("manifest");
                }
                return manifest;
            }
        }

        public static string PackageName => (string)Manifest.Attribute("package");

        public static int VersionCode => int.TryParse((string)Manifest.Attribute(AndroidNs + "versionCode"), out var code) ? code : 0;

        public static string VersionName => (string)Manifest.Attribute(AndroidNs + "versionName");

        /// <summary>The manifest's &lt;application android:name&gt;, else the class marked [Application].</summary>
        public static Type ApplicationType
        {
            get
            {
                var name = (string)Manifest.Element("application")?.Attribute(AndroidNs + "name");
                return ClassNamed(name, typeof(Application))
                    ?? Types(Assembly).FirstOrDefault(t => t.IsDefined(typeof(ApplicationAttribute), false));
            }
        }

        /// <summary>The manifest's MAIN/LAUNCHER activity, else the class marked [Activity(MainLauncher = true)].</summary>
        public static Type LauncherActivityType
        {
            get
            {
                var launcher = Manifest.Element("application")?.Elements("activity").FirstOrDefault(a => a.Elements("intent-filter").Any(f =>
                    f.Elements("action").Any(x => (string)x.Attribute(AndroidNs + "name") == "android.intent.action.MAIN") &&
                    f.Elements("category").Any(x => (string)x.Attribute(AndroidNs + "name") == "android.intent.category.LAUNCHER")));
                return ClassNamed((string)launcher?.Attribute(AndroidNs + "name"), typeof(Activity))
                    ?? Types(Assembly).FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            }
        }

        /// <summary>A class of the app by manifest name: ".Name" (relative to the package), a full name, or the last segment.</summary>
        static Type ClassNamed(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name) || Assembly == null)
                return null;
            if (name.StartsWith("."))
                name = PackageName + name;
            var candidates = Types(Assembly).Where(t => baseType.IsAssignableFrom(t)).ToList();
            var last = name.Substring(Math.Max(name.LastIndexOf('.'), name.LastIndexOf('/')) + 1);
            return candidates.FirstOrDefault(t => t.FullName == name) ?? candidates.FirstOrDefault(t => t.Name == last);
        }

        internal static IEnumerable<Type> Types(Assembly a)
        {
            if (a == null)
                return Enumerable.Empty<Type>();
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>The app's generated resource class (a type named Resource with nested Layout, Id, Drawable...).</summary>
        static void LoadResourceIds()
        {
            if (ids != null)
                return;
            ids = new Dictionary<(string, string), int>();
            names = new Dictionary<int, (string, string)>();
            var resource = Types(Assembly).Where(t => t.Name == "Resource" && !t.IsNested)
                .OrderByDescending(t => t.GetNestedTypes().Length).FirstOrDefault();
            if (resource == null)
                return;
            foreach (var nested in resource.GetNestedTypes())
            {
                var type = nested.Name.ToLowerInvariant();
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                {
                    var id = (int)field.GetValue(null);
                    ids[(type, field.Name)] = id;
                    names.TryAdd(id, (type, field.Name));
                }
            }
        }

        /// <summary>The id of a resource by type ("layout", "id", "drawable") and name, 0 when unknown.</summary>
        public static int GetId(string type, string name)
        {
            LoadResourceIds();
            return ids.TryGetValue((type.ToLowerInvariant(), name), out var id) ? id : 0;
        }

        /// <summary>The type and name of a resource id, null when unknown.</summary>
        public static (string Type, string Name)? GetName(int id)
        {
            LoadResourceIds();
            return names.TryGetValue(id, out var name) ? name : ((string, string)?)null;
        }

        /// <summary>The file of a resource in the folders of its type (drawable, drawable-hdpi, ...): exact name first, then ignoring case.</summary>
        public static string FindFile(string type, string name)
        {
            var root = ResourcesDirectory;
            if (!System.IO.Directory.Exists(root))
                return null;
            var folders = System.IO.Directory.GetDirectories(root)
                .Where(d => { var f = Path.GetFileName(d); return f == type || f.StartsWith(type + "-"); })
                .OrderBy(d => Path.GetFileName(d) == type ? 0 : 1).ThenBy(d => d, StringComparer.Ordinal).ToList();
            foreach (var comparison in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
                foreach (var folder in folders)
                {
                    var file = System.IO.Directory.GetFiles(folder).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, comparison));
                    if (file != null)
                        return file;
                }
            return null;
        }
    }
}
