/*
 * Builds and reads Android measure specs, whose top two bits hold the mode and the remaining bits
 * the size.
 */
using Android.Views;

namespace BottomBar.Droid.Utils
{
    internal static class MeasureSpecFactory
    {
        public static int GetSize(int measureSpec)
        {
            return measureSpec & (~(3 << 30));
        }

        public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
        {
            return size + (int)mode;
        }
    }
}
