// Stand-in for Android's android.content.res.Resources: the app's resources, ids mapped to names through its
// generated Resource class and files found under <appdir>/Droid/Resources/.
using System;
using System.IO;
using Android.App;

namespace Android.Content.Res
{
    public class Resources
    {
        internal static readonly Resources Instance = new Resources();

        public class NotFoundException : Exception
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }

        /// <summary>"package:type/name", as Android; NotFoundException for an unknown id.</summary>
        public string GetResourceName(int id)
        {
            var name = AppPackage.GetName(id) ?? throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));
            return AppPackage.PackageName + ":" + name.Type + "/" + name.Name;
        }

        public string GetResourceEntryName(int id)
        {
            var name = AppPackage.GetName(id) ?? throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));
            return name.Name;
        }

        /// <summary>The id of "name" (or "type/name", "package:type/name") of type defType, 0 when there is none.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (name.Contains(":"))
                name = name.Substring(name.IndexOf(':') + 1);
            if (name.Contains("/"))
            {
                defType = name.Substring(0, name.IndexOf('/'));
                name = name.Substring(name.IndexOf('/') + 1);
            }
            return defType == null ? 0 : AppPackage.GetId(defType, name);
        }

        /// <summary>Stand-in helper: the file of a drawable (or mipmap) by name, with or without its extension; null when none.</summary>
        public string GetDrawablePath(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            var bare = Path.GetFileNameWithoutExtension(name);
            return AppPackage.FindFile("drawable", bare) ?? AppPackage.FindFile("mipmap", bare);
        }

        /// <summary>The file of a resource id (drawable, mipmap, layout...); NotFoundException for an unknown id.</summary>
        internal string GetFile(int id)
        {
            var name = AppPackage.GetName(id) ?? throw new NotFoundException("Unable to find resource ID #0x" + id.ToString("x"));
            return AppPackage.FindFile(name.Type, name.Name)
                ?? throw new NotFoundException("File res/" + name.Type + "/" + name.Name + " from resource ID #0x" + id.ToString("x") + " not found");
        }
    }
}
