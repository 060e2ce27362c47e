/*
 * Applies the app's text styles to Android widgets. Most overloads turn a FontSizeType into a
 * pixel size with GetFontSize. They then hand the widget, the context's assets and the style
 * values to FontSharedHelper, which applies them. Button overloads pass the context instead of the
 * assets and use size S18 unless a size is given. Other members append input filters to edit texts
 * while keeping the filters already set, or set a bold asset font on one widget.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.General.Filters;
using SelveTor.Droid.HelperGeneral;
using System.Linq;
using CustomWidgetsConsts = SelveTor.Droid.CustomWidgets.Consts;

namespace SelveTor.Droid.HelperUI
{
    class FontHelper
    {
        /// <summary>
        /// Asset path of the bold typeface used by SetFontChevinBold.
        /// </summary>
        const string ChevinBold = "fonts/chevin_std_bold.otf";

        /// <summary>
        /// Hands the shared helper this context's asset manager.
        /// </summary>
        public static Typeface GetFontTypeFace(Context context, FontFaceType typeface)
        {
            return FontSharedHelper.GetFontTypeFace(context.Assets, typeface);
        }

        /// <summary>
        /// Only the size is resolved here; the background colour, underline flag and underlined
        /// text are passed on unchanged.
        /// </summary>
        public static void SetStyle(Context context, TextView textview, string text, FontSizeType fontSize, FontFaceType typeface, Color color, Color? backgroundColor = null, bool isUnderlined = false, string underlinedText = "")
        {
            FontSharedHelper.SetWidgetStyle(context.Assets, textview, text, GetFontSize(context, fontSize), typeface, color, backgroundColor, isUnderlined, underlinedText);
        }

        public static void SetStyle(Context context, EditText edittext, string text, FontSizeType fontSize, FontFaceType typeface, Color textColor, Color? backgroundColor = null, bool isUnderlined = false)
        {
            FontSharedHelper.SetWidgetStyle(context.Assets, edittext, text, GetFontSize(context, fontSize), typeface, textColor, backgroundColor, isUnderlined);
        }

        public static void SetStyle(Context context, CheckBox checkbox, string text, FontSizeType fontSize, FontFaceType typeface, Color textColor, Color? backgroundColor = null, bool isUnderlined = false)
        {
            FontSharedHelper.SetWidgetStyle(context.Assets, checkbox, text, GetFontSize(context, fontSize), typeface, textColor, backgroundColor, isUnderlined);
        }

        /// <summary>
        /// Overload for the project's TextviewPrimary widget; txtBold1 and txtBold2 are passed
        /// through for FontSharedHelper to style.
        /// </summary>
        public static void SetStyle(Context context, CustomWidgets.TextviewPrimary textview, string text, FontSizeType fontSize, FontFaceType typeface, Color textColor, string txtBold1, string txtBold2)
        {
            FontSharedHelper.SetWidgetStyle(context.Assets, textview, text, GetFontSize(context, fontSize), typeface, textColor, txtBold1, txtBold2);
        }

        /// <summary>
        /// Regular face; what is not given keeps a default (paragraph size, dark text) and a null
        /// text keeps the view's own.
        /// </summary>
        public static void SetStyle(Context context, TextView textview, string text = null, FontSizeType fontSize = FontSizeType.Paragraph, Color? textColor = null)
            => SetStyle(context, textview, text ?? textview?.Text, fontSize, FontFaceType.Regular, textColor ?? ColorHelper.BlackHex2A2A2D);

        /// <summary>
        /// Regular face; the two marked parts of the text are emphasised.
        /// </summary>
        public static void SetStyle(Context context, CustomWidgets.TextviewPrimary textview, string text, FontSizeType fontSize, Color color, string setColorText = null, string setBoldText = null)
            => SetStyle(context, textview, text, fontSize, FontFaceType.Regular, color, setColorText, setBoldText);

        /// <summary>
        /// Like the TextviewPrimary overload, but takes any number of strings in boldArray.
        /// </summary>
        public static void SetStyleBoldArray(Context context, CustomWidgets.TextviewPrimary textview, string text, FontSizeType fontSize, FontFaceType typeface, Color textColor, string[] boldArray)
        {
            FontSharedHelper.SetWidgetStyleBoldArray(context.Assets, textview, text, GetFontSize(context, fontSize), typeface, textColor, boldArray);
        }

        /// <summary>
        /// The size is fixed at S18, and only the named arguments given here differ from
        /// FontSharedHelper's defaults.
        /// </summary>
        public static void SetStyle(Context context, Button button, string text, bool isTextBold = false)
        {
            FontSharedHelper.SetWidgetStyle(context, button, text, GetFontSize(context, FontSizeType.S18), isTextBold: isTextBold);
        }

        public static void SetStyle(Context context, Button button, string text, Color textColor)
        {
            FontSharedHelper.SetWidgetStyle(context, button, text, GetFontSize(context, FontSizeType.S18), textColor: textColor);
        }

        /// <summary>
        /// textSelectorId is passed through as it is, together with the bold flag.
        /// </summary>
        public static void SetStyle(Context context, Button button, string text, int textSelectorId, bool isTextBold)
        {
            FontSharedHelper.SetWidgetStyle(context, button, text, GetFontSize(context, FontSizeType.S18), textSelectorId: textSelectorId, isTextBold: isTextBold);
        }

        /// <summary>
        /// This is the only button overload that accepts a size other than S18, and a null colour
        /// is passed on as null.
        /// </summary>
        public static void SetStyle(Context context, Button button, string text, FontSizeType fontSize, Color? stringColor = null)
        {
            FontSharedHelper.SetWidgetStyle(context, button, text, GetFontSize(context, fontSize), textColor: stringColor);
        }

        /// <summary>
        /// Appends an all-caps filter after the existing filters, which stay active. It also sets a
        /// raw input type that asks the keyboard for capitals. Calling it again adds a second copy
        /// of the filter.
        /// </summary>
        public static void SetEditTextCapitalLetter(EditText editText)
        {
            var listInputFilters = editText.GetFilters().ToList();
            listInputFilters.Add(new InputFilterAllCaps());
            editText.SetFilters(listInputFilters.ToArray());
            editText.SetRawInputType(InputTypes.ClassText | InputTypes.TextFlagCapCharacters);
        }

        /// <summary>
        /// Uses the same append pattern with the project's alphanumeric filter and leaves the input
        /// type as it is.
        /// </summary>
        public static void SetEditTextAlphanumeric(EditText editText)
        {
            var listInputFilters = editText.GetFilters().ToList();
            listInputFilters.Add(new InputFilterAlphanumeric());
            editText.SetFilters(listInputFilters.ToArray());
        }

        /// <summary>
        /// Email fields only get the filter built with a space character.
        /// </summary>
        public static void SetEmailEditText(EditText editText)
        {
            AddRemoveWhiteSpacesFilter(editText);
        }

        public static void AddRemoveWhiteSpacesFilter(EditText editText)
        {
            var listInputFilters = editText.GetFilters().ToList();
            listInputFilters.Add(new InputFilterChars(" "));
            editText.SetFilters(listInputFilters.ToArray());
        }

        /// <summary>
        /// Reads a dimension resource in pixels and divides it by the density to get a density-free
        /// number, then applies that number as sp, so the result follows the user's font scale.
        /// Example: 32 px at density 2 gives 16, which at font scale 1.3 becomes 16 × 2 × 1.3 =
        /// 41.6 px. At font scale 1 the result equals the resource value.
        /// </summary>
        public static float GetFontSize(Context context, int resourceDimension)
        {
            return TypedValue.ApplyDimension(ComplexUnitType.Sp, context.Resources.GetDimension(resourceDimension) / context.Resources.DisplayMetrics.Density, context.Resources.DisplayMetrics);
        }

        /// <summary>
        /// Maps each size to a dimension resource identifier, and a size not listed keeps the
        /// initial value, which is the same one used for S10. Unlike the overload above, the pixel
        /// value comes from ResourcesHelper.GetDimension without the sp step.
        /// </summary>
        public static float GetFontSize(Context context, FontSizeType fontSize)
        {
            int resource = 2131166359;
            switch (fontSize)
            {
                case FontSizeType.S10: resource = 2131166359; break;
                case FontSizeType.S12: resource = 2131166380; break;
                case FontSizeType.S14: resource = 2131165409; break;
                case FontSizeType.S16: resource = 2131166355; break;
                case FontSizeType.S17: resource = 2131166352; break;
                case FontSizeType.S18: resource = 2131165356; break;
                case FontSizeType.S20: resource = 2131166381; break;
                case FontSizeType.S22: resource = 2131166385; break;
                case FontSizeType.S24: resource = 2131166383; break;
                case FontSizeType.S26: resource = 2131166384; break;
                case FontSizeType.S28: resource = 2131166382; break;
                case FontSizeType.S30: resource = 2131166360; break;
                case FontSizeType.S32: resource = 2131166364; break;
                case FontSizeType.S34: resource = 2131166362; break;
                case FontSizeType.S36: resource = 2131166363; break;
                case FontSizeType.S38: resource = 2131166361; break;
                case FontSizeType.S54: resource = 2131165403; break;
            }
            return ResourcesHelper.GetDimension(context, resource);
        }
        /// <summary>
        /// Only the first non-null widget, checked in parameter order, gets the font; the rest are
        /// ignored, and nothing happens when all are null. Each call loads a new Typeface from the
        /// application's assets.
        /// </summary>
        public static void SetFontChevinBold(TextView textView = null, Button button = null, EditText editText = null, CheckBox checkBox = null, RadioButton radioButton = null)
        {
            if (textView != null)
            {
                textView.Typeface = Typeface.CreateFromAsset(Application.Context.Assets, ChevinBold);
            }
            else if (button!=null)
            {
                button.Typeface = Typeface.CreateFromAsset(Application.Context.Assets, ChevinBold);
            }
            else if (editText!=null)
            {
                editText.Typeface = Typeface.CreateFromAsset(Application.Context.Assets, ChevinBold);
            }

            else if(checkBox!=null)
            {
                checkBox.Typeface = Typeface.CreateFromAsset(Application.Context.Assets, ChevinBold);

            }
            else if(radioButton!=null)
            {
                radioButton.Typeface = Typeface.CreateFromAsset(Application.Context.Assets, ChevinBold);
            }

        }
    }
}
