/*
 * Builds a Material button for a service message from a ServiceMessageButtonConfig. The
 * constructor stores the config and at once runs InitConfig, which picks layout parameters, font,
 * text, colours and shape from the config's render type. It also adds a trailing arrow icon when
 * the config carries a URL. All styling happens once, at construction; later changes to the config
 * object are not reapplied.
 */
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Button;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.ServiceMessages;
using Library.SelveTor.Shared.Helper;
using System;

namespace SelveTor.Droid.CustomWidgets
{
    public class ServiceMessageButton : MaterialButton
    {
        private readonly Context context;
        public readonly ServiceMessageButtonConfig ButtonConfig;
        public int NumOfAttachedClickEvents;

        public ServiceMessageButton(Context context, IAttributeSet attrs, int defStyleAttr, ServiceMessageButtonConfig buttonConfig) : base(
            context, attrs, defStyleAttr)
        {
            this.context = context;
            // Assigned before InitConfig runs, because every styling decision there reads it; a
            // null config throws on first access.
            ButtonConfig = buttonConfig;
            InitConfig();
        }

        private void InitConfig()
        {
            SetAllCaps(false);
            // Clearing the state list animator removes the Material elevation change on press, so
            // the button stays flat.
            StateListAnimator = null;
            Gravity = GravityFlags.Center;

            // The transparent link variant keeps wrap-content height with its own top margin, and
            // all other types get a fixed height. Math.Ceiling rounds fractional pixel dimensions
            // up, so 47.5px becomes 48.
            if (ButtonConfig.RenderTypeId == ServiceMessageRenderType.BrandBlueTransparentLink)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent)
                {
                    TopMargin = (int)Math.Ceiling(context.GetDimension(Resource.Dimension.button_transparent_link_top_margin)),
                };
            }
            else
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent)
                {
                    Height = (int)Math.Ceiling(context.GetDimension(Resource.Dimension.minimum_size_m)),
                    TopMargin = (int)Math.Ceiling(context.GetDimension(Resource.Dimension.fab_insetdge))
                };
            }

            FontHelper.SetStyle(context, this, string.Empty, FontSizeType.Size_Two, FontFaceType.SelveTorSans_Bold, Color.Black);
            Text = ButtonConfig.Text;

            // Only the three listed render types get colours here; any other value keeps the
            // Material defaults on top of the font set above.
            switch (ButtonConfig.RenderTypeId)
            {
                case ServiceMessageRenderType.BrandBlue:
                    SetTextColor(context.GetColorStateList(Resource.Color.White_RedDark));
                    BackgroundTintList = context.GetColorStateList(Resource.Color.WhiteConstant_RedDark_FilterMix);
                    StrokeColor = context.GetColorStateList(Resource.Color.WhiteConstant_RedDark_FilterMix);
                    CornerRadius = (int)Math.Ceiling(context.GetDimension(Resource.Dimension.radius_c));
                    RippleColor = context.GetColorStateList(Resource.Color.WhiteConstant_RedDark_FilterMix);
                    break;
                case ServiceMessageRenderType.BrandBlueOutline:
                    SetTextColor(context.GetColorStateList(Resource.Color.RedDark));
                    BackgroundTintList = context.GetColorStateList(Resource.Color.BlueConstant_RedLight_FilterMix);
                    StrokeColor = context.GetColorStateList(Resource.Color.RedDark_RedLight);
                    // StrokeWidth is in raw pixels, so the outline is 4px at every screen density.
                    StrokeWidth = 4;
                    CornerRadius = (int)Math.Ceiling(context.GetDimension(Resource.Dimension.radius_c));
                    RippleColor = context.GetColorStateList(Resource.Color.BlueConstant_RedLight_FilterMix);
                    break;
                case ServiceMessageRenderType.BrandBlueTransparentLink:
                    SetTextColor(context.GetColorStateList(Resource.Color.RedDark_TouchHighlight));
                    Background?.SetTint((int)ColorHelper.ClearHex00FFFFFF);
                    // Assigning PaintFlags replaces any flags already set rather than adding
                    // underline to them.
                    PaintFlags = PaintFlags.UnderlineText;
                    break;
            }

            // The arrow icon appears only when a URL is present. Its tint follows the render type,
            // and every type other than BrandBlue and BrandBlueOutline falls through to the third
            // colour list.
            if (!string.IsNullOrEmpty(ButtonConfig.Url))
            {
                SetIconResource(Resource.Drawable.rightarrow);
                IconGravity = IconGravityTextEnd;
                IconTint = ButtonConfig.RenderTypeId == ServiceMessageRenderType.BrandBlue
                    ? context.GetColorStateList(Resource.Color.ImageConstant_DarkBlue_RedLight) :
                    ButtonConfig.RenderTypeId == ServiceMessageRenderType.BrandBlueOutline ?
                    context.GetColorStateList(Resource.Color.ImageConstant_RedDark_RedLight) :
                    context.GetColorStateList(Resource.Color.ImageConstant_WhiteConstant_RedDark);
            }
        }
    }
}
