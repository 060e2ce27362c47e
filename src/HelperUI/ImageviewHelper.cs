/*
 * Finds drawable resources by name through reflection, and sets, tints and wires up image views.
 */
using System;
using System.Reflection;
using Android.Graphics;
using Android.Widget;

namespace SelveTor.Droid.HelperUI
{
    static class ImageviewHelper
    {
        /// <summary>
        /// Looks for a public static field with exactly this name in the generated drawable
        /// constants. If the field exists and its value parses as an int, that value is the
        /// resource id. Otherwise it returns false and null.
        /// </summary>
        public static bool ImageExists(string name, out int? imageResourceId)
        {            
            FieldInfo info = typeof(_Microsoft.Android.Resource.Designer.ResourceConstant.Drawable).GetField(name);

            if (info != null)
            {
                object value = info.GetValue(null);
                if (value != null && int.TryParse(value.ToString(), out var _value))
                {
                    imageResourceId = _value;
                    return true;
                }
            }

            imageResourceId = null;
            return false;
        }

        public static void TintIcon(this ImageView iv, Color color)
        {
            iv.SetColorFilter(color);
        }

        /// <summary>
        /// Each call with onClick adds another Click handler, and earlier handlers stay, so a
        /// reused view runs them all. A null tint leaves any existing colour filter in place.
        /// </summary>
        public static void SetImageResource(this ImageView iv, int resId, Color? tintColor = null, Action onClick = null)
        {
            iv.SetImageResource(resId);
            if (tintColor != null)
                ImageviewHelper.TintIcon(iv, (Color)tintColor);

            if (onClick != null)
            {
                iv.Click += (object sender, EventArgs e) =>
                {
                    onClick();
                };
            }
        }
    }
}
