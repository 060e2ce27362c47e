/*
 * Primary action button that takes its text, icon, stroke, background and ripple colors from color
 * state lists, with one set for light backgrounds and one for dark. When the button is inflated
 * from layout XML, the onDark attribute is read first, because InitConfig branches on OnDark and
 * applies the matching set once. The code-only constructor reads no attribute and styles the
 * button from whatever OnDark already holds. Changing OnDark later does not restyle the button.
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
    public class RMButtonPrimary : MaterialButtonSingleClick
    {
        private readonly Context _context;

        /// <summary>
        /// Runtime-created instance: no attributes are read and InitConfig is not run.
        /// </summary>
        protected RMButtonPrimary(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public RMButtonPrimary(Context context) : base(context)
        {
            _context = context;
            InitConfig();
        }

        public RMButtonPrimary(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _context = context;
            InitAttributes(attrs);
            InitConfig();
        }

        public RMButtonPrimary(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
            defStyleAttr)
        {
            _context = context;
            InitAttributes(attrs);
            InitConfig();
        }

        /// <summary>
        /// A null attribute set leaves OnDark unchanged, and a missing onDark attribute gives
        /// false. The typed array is recycled right after its single read, as Android requires for
        /// obtained styled attributes.
        /// </summary>
        private void InitAttributes(IAttributeSet attrs)
        {
            if (attrs is null) return;
            var typedArray = _context.ObtainStyledAttributes(attrs, Resource.Styleable.RMButtonPrimary);
            OnDark = typedArray.GetBoolean(Resource.Styleable.RMButtonPrimary_onDark, false);
            typedArray.Recycle();
        }

        private void InitConfig()
        {
            // SetTextColor runs after FontHelper.SetStyle, so the color state list, which can vary
            // by state, is the text color the button ends up with.
            if (OnDark)
            {
                FontHelper.SetStyle(_context, this, string.Empty, FontSizeType.Menu, FontFaceType.Bold, ColorHelper.WhiteHexFFFFFF);
                SetTextColor(_context.GetColorStateList(Resource.Color.primary_button_text_on_dark));
                IconTint = _context.GetColorStateList(Resource.Color.primary_button_text_on_dark);
                StrokeColor = _context.GetColorStateList(Resource.Color.primary_button_stroke_on_dark);
                BackgroundTintList = _context.GetColorStateList(Resource.Color.primary_button_background_on_dark);
                // The ripple color is the same in both branches; only the other colors differ.
                RippleColor = _context.GetColorStateList(Resource.Color.ripple_primary);
            }
            else
            {
                FontHelper.SetStyle(_context, this, string.Empty, FontSizeType.Menu, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
                SetTextColor(_context.GetColorStateList(Resource.Color.primary_button_text));
                IconTint = _context.GetColorStateList(Resource.Color.primary_button_text);
                StrokeColor = _context.GetColorStateList(Resource.Color.primary_button_stroke);
                BackgroundTintList = _context.GetColorStateList(Resource.Color.primary_button_background);
                RippleColor = _context.GetColorStateList(Resource.Color.ripple_primary);
            }
        }
    }
}
