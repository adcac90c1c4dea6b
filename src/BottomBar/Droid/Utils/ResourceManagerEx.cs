/*
 * Maps a resource file name to the int held in the same-named public field of the given type. For
 * example, "icon.png" becomes "icon", and that field's value is read by reflection; 0 is returned
 * when no field has that name.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace BottomBar.Droid.Utils
{
    internal static class ResourceManagerEx
    {
        internal static int IdFromTitle(string title, Type type)
        {
            var name = Path.GetFileNameWithoutExtension(title);
            return GetId(type, name);
        }

        private static int GetId(Type type, string fieldName)
        {
            var field = type.GetFields().Where(f => f.Name == fieldName).FirstOrDefault();

            if (field != null)
            {
                return (int)field.GetValue(type);
            }
            return 0;
        }        
    }
}
