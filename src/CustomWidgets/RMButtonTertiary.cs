/*
 * Tertiary, link-like button: underlined text on a transparent background, with only the text,
 * icon and ripple colors set and OnDark choosing between two text colors. As in the other button
 * widgets, the onDark attribute is read before InitConfig so the right color set is applied once
 * at construction.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.CustomWidgets
{
    internal class RMButtonTertiary : MaterialButtonSingleClick
    {
        private readonly Context _context;

        /// <summary>
        /// Runtime-created instance: no styling is applied.
        /// </summary>
        protected RMButtonTertiary(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public RMButtonTertiary(Context context) : base(context)
        {
            _context = context;
            InitConfig();
        }

        public RMButtonTertiary(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _context = context;
            InitAttributes(attrs);
            InitConfig();
        }

        public RMButtonTertiary(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            _context = context;
            InitAttributes(attrs);
            InitConfig();
        }

        /// <summary>
        /// A null attribute set keeps OnDark unchanged; a missing attribute yields false. The typed
        /// array is recycled right after it is read.
        /// </summary>
        private void InitAttributes(IAttributeSet attrs)
        {
            if (attrs is null) return;
            var typedArray = _context.ObtainStyledAttributes(attrs, Resource.Styleable.RMButtonTertiary);
            OnDark = typedArray.GetBoolean(Resource.Styleable.RMButtonTertiary_onDark, false);
            typedArray.Recycle();
        }

        /// <summary>
        /// Unlike the primary and secondary buttons, no stroke or background tint list is set here;
        /// the look comes from the underline and the transparent background.
        /// </summary>
        private void InitConfig()
        {
            if (OnDark)
            {
                // The text color state list set next replaces the color passed to
                // FontHelper.SetStyle.
                FontHelper.SetStyle(_context, this, string.Empty, FontSizeType.Menu, FontFaceType.Bold, ColorHelper.RedHexD40918);
                SetTextColor(_context.GetColorStateList(Resource.Color.tertiary_button_text_on_dark));
                IconTint = _context.GetColorStateList(Resource.Color.tertiary_button_text_on_dark);
            }
            else
            {
                FontHelper.SetStyle(_context, this, string.Empty, FontSizeType.Menu, FontFaceType.Bold, ColorHelper.WhiteHexFFFFFF);
                SetTextColor(_context.GetColorStateList(Resource.Color.tertiary_button_text));
                IconTint = _context.GetColorStateList(Resource.Color.tertiary_button_text);
            }

            // The OR keeps any paint flags already set and adds the underline.
            PaintFlags |= PaintFlags.UnderlineText;
            SetBackgroundResource(Resource.Color.primary_button_transparent);
            // The ripple is set after the background and shows on the transparent button when it
            // is pressed.
            RippleColor = _context.GetColorStateList(Resource.Color.ripple_primary);
        }
    }
}
