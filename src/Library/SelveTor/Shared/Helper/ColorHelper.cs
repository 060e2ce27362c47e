/*
 * Exposes the app's named color resources as static Color properties for code that has no Context
 * of its own. Every property resolves its resource through ResourcesHelper with
 * Application.Context on each access, so nothing is cached. A changed resource value shows up on
 * the next read. The hex digits in a name are part of the resource name only, and the returned
 * value is whatever the resource file defines.
 */
using Android.App;
using Android.Graphics;
using SelveTor.Droid;
using SelveTor.Droid.HelperGeneral;

namespace Library.SelveTor.Shared.Helper
{
    public static class ColorHelper
    {
        /// <summary>
        /// Each property has the same shape: an expression body that looks up the matching
        /// Resource.Color id. To add a color, add the resource first, then a property naming that
        /// id.
        /// </summary>
        public static Color ClearHex00FFFFFF => ResourcesHelper.GetColor(Application.Context, Resource.Color.ClearHex00FFFFFF);
        public static Color WhiteHexFFFFFF => ResourcesHelper.GetColor(Application.Context, Resource.Color.WhiteHexFFFFFF);
        public static Color OffWhiteHexF7F7F7 => ResourcesHelper.GetColor(Application.Context, Resource.Color.OffWhiteHexF7F7F7);
        public static Color AlmostWhiteHexFFFAFA => ResourcesHelper.GetColor(Application.Context, Resource.Color.AlmostWhiteHexFFFAFA);
        public static Color BlackHex2A2A2D => ResourcesHelper.GetColor(Application.Context, Resource.Color.BlackHex2A2A2D);
        public static Color BlackHex000000 => ResourcesHelper.GetColor(Application.Context, Resource.Color.BlackHex000000);
        public static Color BlackHex232323 => ResourcesHelper.GetColor(Application.Context, Resource.Color.BlackHex232323);
        public static Color LightestGreyHexF1F1F1 => ResourcesHelper.GetColor(Application.Context, Resource.Color.LightestGreyHexF1F1F1);
        public static Color LightGreyHexDCDCDE => ResourcesHelper.GetColor(Application.Context, Resource.Color.LightGreyHexDCDCDE);
        public static Color MidGreyHex9C9C9C => ResourcesHelper.GetColor(Application.Context, Resource.Color.MidGreyHex9C9C9C);
        public static Color DarkGreyHex6C6C6C => ResourcesHelper.GetColor(Application.Context, Resource.Color.DarkGreyHex6C6C6C);
        public static Color InnerShadowHex40000000 => ResourcesHelper.GetColor(Application.Context, Resource.Color.InnerShadowHex40000000);
        public static Color RMGreyHexF0F0F0 => ResourcesHelper.GetColor(Application.Context, Resource.Color.RMGreyHexF0F0F0);
        public static Color RMGreyHex333333 => ResourcesHelper.GetColor(Application.Context, Resource.Color.RMGreyHex333333);
        public static Color RMGreyHex404044 => ResourcesHelper.GetColor(Application.Context, Resource.Color.RMGreyHex404044);
        public static Color RMGreyHex4B4D50 => ResourcesHelper.GetColor(Application.Context, Resource.Color.RMGreyHex4B4D50);
        public static Color RMGreyHex51515E => ResourcesHelper.GetColor(Application.Context, Resource.Color.RMGreyHex51515E);
        public static Color RMGreyHexDADADA => ResourcesHelper.GetColor(Application.Context, Resource.Color.RMGreyHexDADADA);
        public static Color RMGreyHexD9DDDF => ResourcesHelper.GetColor(Application.Context, Resource.Color.RMGreyHexD9DDDF);
        public static Color PlaceholderHintGreyHexC1C6C8 => ResourcesHelper.GetColor(Application.Context, Resource.Color.PlaceholderHintGreyHexC1C6C8);
        public static Color RMDividerGreyHexC4C4C4 => ResourcesHelper.GetColor(Application.Context, Resource.Color.RMDividerGreyHexC4C4C4);
        public static Color SecondaryGreyHex8F9495 => ResourcesHelper.GetColor(Application.Context, Resource.Color.SecondaryGreyHex8F9495);
        public static Color RMGrey9A9EA0 => ResourcesHelper.GetColor(Application.Context, Resource.Color.RMGrey9A9EA0);
        public static Color BrightRedHexE63338 => ResourcesHelper.GetColor(Application.Context, Resource.Color.BrightRedHexE63338);
        public static Color LightRedHexE14D55 => ResourcesHelper.GetColor(Application.Context, Resource.Color.LightRedHexE14D55);
        public static Color LightRedHexE9797F => ResourcesHelper.GetColor(Application.Context, Resource.Color.LightRedHexE9797F);
        public static Color LightRedHexE53539 => ResourcesHelper.GetColor(Application.Context, Resource.Color.LightRedHexE53539);
        public static Color RedHexD40918 => ResourcesHelper.GetColor(Application.Context, Resource.Color.RedHexD40918);
        public static Color WarmRedHexB70D12 => ResourcesHelper.GetColor(Application.Context, Resource.Color.WarmRedHexB70D12);
        public static Color DarkRedHex6D1015 => ResourcesHelper.GetColor(Application.Context, Resource.Color.DarkRedHex6D1015);
        public static Color DarkRedHexD31820 => ResourcesHelper.GetColor(Application.Context, Resource.Color.DarkRedHexD31820);
        public static Color DarkRedHexB21A21 => ResourcesHelper.GetColor(Application.Context, Resource.Color.DarkRedHexB21A21);
        public static Color DarkRedHexB50F13 => ResourcesHelper.GetColor(Application.Context, Resource.Color.DarkRedHexB50F13);
        public static Color RedButtonHexDA202A => ResourcesHelper.GetColor(Application.Context, Resource.Color.RedButtonHexDA202A);
        public static Color GreenHex47831E => ResourcesHelper.GetColor(Application.Context, Resource.Color.GreenHex47831E);
        public static Color LightGreenHex34C759 => ResourcesHelper.GetColor(Application.Context, Resource.Color.LightGreenHex34C759);
        public static Color GoGreenHex62A531 => ResourcesHelper.GetColor(Application.Context, Resource.Color.GoGreenHex62A531);
        public static Color GoGreenContrastHex008A00 => ResourcesHelper.GetColor(Application.Context, Resource.Color.GoGreenContrastHex008A00);
        public static Color DeepGreenHex088578 => ResourcesHelper.GetColor(Application.Context, Resource.Color.DeepGreenHex088578);
        public static Color LightPositiveBlueHexEAF3FA => ResourcesHelper.GetColor(Application.Context, Resource.Color.LightPositiveBlueHexEAF3FA);
        public static Color PositiveBlueHex0892CB => ResourcesHelper.GetColor(Application.Context, Resource.Color.PositiveBlueHex0892CB);
        public static Color PositiveBluePressedHex28B2EB => ResourcesHelper.GetColor(Application.Context, Resource.Color.PositiveBluePressedHex28B2EB);
        public static Color OrangeHexF19A3E => ResourcesHelper.GetColor(Application.Context, Resource.Color.OrangeHexF19A3E);
        public static Color LightYellowHexFFF8D3 => ResourcesHelper.GetColor(Application.Context, Resource.Color.LightYellowHexFFF8D3);
        public static Color YellowHexFDDA24 => ResourcesHelper.GetColor(Application.Context, Resource.Color.YellowHexFDDA24);
        public static Color PinkHexF4AEBA => ResourcesHelper.GetColor(Application.Context, Resource.Color.PinkHexF4AEBA);
        public static Color TintYellowHexFEEB87 => ResourcesHelper.GetColor(Application.Context, Resource.Color.TintYellowHexFEEB87);
        public static Color TintOrangeHexFFBD80 => ResourcesHelper.GetColor(Application.Context, Resource.Color.TintOrangeHexFFBD80);
        public static Color TintGreenHexB2DCB2 => ResourcesHelper.GetColor(Application.Context, Resource.Color.TintGreenHexB2DCB2);
        public static Color TintRedHexF8E7E7 => ResourcesHelper.GetColor(Application.Context, Resource.Color.TintRedHexF8E7E7);
        public static Color TintBlueHex72C1E1 => ResourcesHelper.GetColor(Application.Context, Resource.Color.TintBlueHex72C1E1);
        public static Color TintPinkHexF9CFD6 => ResourcesHelper.GetColor(Application.Context, Resource.Color.TintPinkHexF9CFD6);
        public static Color TintDarkPinkHexD87889 => ResourcesHelper.GetColor(Application.Context, Resource.Color.TintDarkPinkHexD87889);
        public static Color PaleOrangeHexFCEAD4 => ResourcesHelper.GetColor(Application.Context, Resource.Color.PaleOrangeHexFCEAD4);
        public static Color Black80Hex80000000 => ResourcesHelper.GetColor(Application.Context, Resource.Color.Black80Hex80000000);
        public static Color DimBackground60Hex60111111 => ResourcesHelper.GetColor(Application.Context, Resource.Color.DimBackground60Hex60111111);
        public static Color CameraOverlayAA_HexAA000000 => ResourcesHelper.GetColor(Application.Context, Resource.Color.CameraOverlayAA_HexAA000000);
        public static Color AnchorBlueHex40C0E7 => ResourcesHelper.GetColor(Application.Context, Resource.Color.AnchorBlueHex40C0E7);
        public static Color GreyPressedHexF5F5F5 => ResourcesHelper.GetColor(Application.Context, Resource.Color.GreyPressedHexF5F5F5);
        public static Color TintGreen50Hex80B2DCB2 => ResourcesHelper.GetColor(Application.Context, Resource.Color.TintGreen50Hex80B2DCB2);

        /// <summary>
        /// Takes any resource id, not only the ones listed above. The id is passed straight to
        /// ResourcesHelper.GetColor with the application context.
        /// </summary>
        public static Color GetColorSelector(int selectorId)
        {
            return ResourcesHelper.GetColor(Application.Context, selectorId);
        }
    }
}
