using System;

namespace SelveTor.Droid.HelperGeneral
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Runs the block with the value; used with ?. so the block runs only for a non-null value.
        /// </summary>
        public static void Let<T>(this T value, Action<T> block)
        {
            block(value);
        }
    }
}
