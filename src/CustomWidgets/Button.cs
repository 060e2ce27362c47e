/*
 * Defines three button styles built on ButtonSingleClick, each configured once at construction.
 * Every public constructor stores the Context and then runs the class's own InitConfig, which
 * turns off all-caps text and applies the look. ButtonPrimary and ButtonPrimaryOnDark differ only
 * in the FontHelper color and in the text-color and background selectors they load; both also pick
 * flat or raised elevation from the inherited isFlat flag. ButtonNoBackground uses a clear
 * background and the simpler FontHelper overload. The protected JNI-handle constructors skip
 * InitConfig and leave context unset.
 */
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;

namespace SelveTor.Droid.CustomWidgets
{
    public class ButtonPrimary : ButtonSingleClick
    {
        /// <summary>
        /// Kept only so InitConfig can read resources and styles; it is assigned before InitConfig
        /// runs in every public constructor.
        /// </summary>
        private readonly Context context;

        /// <summary>
        /// Runtime constructor for wrapping an existing Java peer: no styling is applied, and
        /// context stays null.
        /// </summary>
        protected ButtonPrimary(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ButtonPrimary(Context context) : base(context)
        {
            this.context = context;
            InitConfig();
        }

        public ButtonPrimary(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            InitConfig();
        }

        public ButtonPrimary(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.context = context;
            InitConfig();
        }

        public ButtonPrimary(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.context = context;
            InitConfig();
        }

        private void InitConfig()
        {
            // Keeps label text in the case it was given rather than forced to upper case.
            SetAllCaps(false);

            // isFlat comes from the base class; a null StateListAnimator removes the default press
            // elevation animation, while non-flat buttons get the fixed button_elevation dimension
            // instead.
            if (isFlat)
                StateListAnimator = null;
            else
                Elevation = context.GetDimension(Resource.Dimension.button_elevation);

            FontHelper.SetStyle(context, this, string.Empty, FontSizeType.RMFontSize18, FontFaceType.RMMedium, ColorHelper.WhiteHexFFFFFF);
            // Runs after FontHelper.SetStyle, so the selector's per-state colors, not the single
            // color passed above, are what stay on the button.
            SetTextColor(ResourcesHelper.GetColorStateList(context, Resource.Color.selector_button_primary_text));
            // Background selector supplies the pressed, disabled and normal backgrounds that go
            // with the primary text selector.
            SetBackgroundResource(Resource.Drawable.selector_button_primary_bg);
        }
    }

    public class ButtonPrimaryOnDark : ButtonSingleClick
    {
        private readonly Context context;

        protected ButtonPrimaryOnDark(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ButtonPrimaryOnDark(Context context) : base(context)
        {
            this.context = context;
            InitConfig();
        }

        public ButtonPrimaryOnDark(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            InitConfig();
        }

        public ButtonPrimaryOnDark(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.context = context;
            InitConfig();
        }

        public ButtonPrimaryOnDark(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.context = context;
            InitConfig();
        }

        private void InitConfig()
        {
            SetAllCaps(false);

            if (isFlat)
                StateListAnimator = null;
            else
                Elevation = context.GetDimension(Resource.Dimension.button_elevation);

            // Same sequence as ButtonPrimary, but with the red color constant and the
            // secondary-dark selectors for use on dark backgrounds.
            FontHelper.SetStyle(context, this, string.Empty, FontSizeType.RMFontSize18, FontFaceType.RMMedium, ColorHelper.RedButtonHexDA202A);
            SetTextColor(ResourcesHelper.GetColorStateList(context, Resource.Color.selector_button_secondary_dark_text));
            SetBackgroundResource(Resource.Drawable.selector_button_secondary_dark_bg);
        }
    }

    public class ButtonNoBackground : ButtonSingleClick
    {
        private readonly Context context;

        protected ButtonNoBackground(System.IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ButtonNoBackground(Context context) : base(context)
        {
            this.context = context;
            InitConfig();
        }

        public ButtonNoBackground(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.context = context;
            InitConfig();
        }

        public ButtonNoBackground(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.context = context;
            InitConfig();
        }

        public ButtonNoBackground(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.context = context;
            InitConfig();
        }

        private void InitConfig()
        {
            SetAllCaps(false);
            // Clear color constant, so the button shows whatever lies behind it; it sets no
            // elevation and loads no selectors.
            SetBackgroundColor(ColorHelper.ClearHex00FFFFFF);
            FontHelper.SetStyle(context, this, string.Empty, false);
        }
    }
}
