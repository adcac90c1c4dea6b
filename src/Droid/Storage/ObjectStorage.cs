/*
 * Persists objects as JSON text files in the app's personal folder and reads them back as raw
 * text. Callers deserialize the returned string themselves. Both methods build the path the same
 * way, so a name saved here loads back from the same file.
 */
using System;
using System.IO;
using NorreNex.Droid.Storage;
using NorreNex.Storage;

[assembly: Xamarin.Forms.Dependency(typeof(ObjectStorage))]
namespace NorreNex.Droid.Storage
{
    class ObjectStorage: IObjectStorage
    {
        public string LoadObject(string fileName)
        {
            var pathToFile = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName);

            // A missing file yields an empty string instead of an exception, which callers must
            // treat as "nothing saved".
            if(File.Exists(pathToFile))
                return File.ReadAllText(pathToFile);
            else
                return "";

        }

        public void SaveObject(string fileName, object objectToSave)
        {
            // WriteAllText replaces any existing file of that name completely.
            File.WriteAllText(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), fileName), Newtonsoft.Json.JsonConvert.SerializeObject(objectToSave));
        }
    }
}
