/*
 * Internal contract that saves an object under a file name and loads it back as a string.
 */
namespace NorreNex.Storage
{
    internal interface IObjectStorage
    {
        void SaveObject(string fileName, object objectToSave);
        string LoadObject(string fileName);
    }
}
