/*
 * Hex color strings shared across the app. The button text color equals Blu, and label text uses a
 * gray.
 */
namespace NorreNex.utils
{
    public static class Colors
    {
        public const string Blu = "#004E90";
        public const string Black = "#000000";

        public const string buttonTextColor = "#004E90";
        public const string labelTextColor = "#616161";
    }
}
