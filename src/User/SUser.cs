/*
 * Overwrites the "usrn" and "pwd" entries of the "NorreNexStorage" group with empty strings rather
 * than removing them.
 */
using PerpetualEngine.Storage;

namespace NorreNex.User
{
    public static class SUser
    {
        public static void ResetUser()
        {
            var storage = SimpleStorage.EditGroup("NorreNexStorage");

            storage.Put("usrn", "");
            storage.Put("pwd", "");
        }
    }
}
