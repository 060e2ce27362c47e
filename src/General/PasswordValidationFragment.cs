/*
 * Checklist fragment that shows a tick or a cross for each password rule: length, letter, number,
 * special character and no spaces. It updates them whenever the view model publishes a new
 * validation result. The view model of type T is taken from the host activity's ViewModelProvider,
 * so it is the same instance the activity and other fragments get. This fragment observes that
 * view model's validation LiveData. On each update it asks the view model's Content whether each
 * rule is met and swaps the matching icon between ico_check and ico_close.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using Java.Lang;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Registration;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Registration.ViewModels;
using SelveTor.Droid.Registration.ViewModels.LiveDataModels;
using Portable = Library.SelveTor.Portable;

namespace SelveTor.Droid.General
{
    /// <summary>
    /// T selects which activity-scoped view model class supplies the password state.
    /// </summary>
    public class PasswordValidationFragment<T> : Fragment, IObserver
       where T : IPasswordValidationViewModelContent
    {
        private ImageView iv_minChar_tick;
        private ImageView iv_min1letter_tick;
        private ImageView iv_min1Number_tick;
        private ImageView iv_min1SpecialChar_tick;
        private ImageView iv_noSpace_tick;
        private IPasswordValidationViewModelContent viewModel;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // If the fetched instance does not implement the interface, viewModel stays null,
            // nothing is observed and OnCreateView returns no view.
            viewModel = new ViewModelProvider(RequireActivity()).Get(Java.Lang.Class.FromType(typeof(T))) as IPasswordValidationViewModelContent;
            // With the fragment as lifecycle owner, updates arrive only while it is at least
            // started, which is after OnCreateView has assigned the icon fields, and observation
            // ends when the fragment is destroyed.
            viewModel?.Content.GetValidationResult().Observe(this, this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (viewModel == null)
            {
                return null;
            }

            View view = inflater.Inflate(Resource.Layout.layout_password_validation_fragment_holder, container, false);
            FontHelper.SetStyle(inflater.Context, view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.txtView_stp2_enter_pass_desc), StringResource.your_password_must_contain, FontSizeType.Size20Pt, Portable.Enums.FontFaceType.Medium, ColorHelper.BlackHex2A2A2D);
            iv_minChar_tick = view.FindViewById<ImageView>(Resource.Id.iv_minChar_tick);
            // Every rule is shown as unmet until the first result arrives.
            iv_minChar_tick.SetImageResource(Resource.Drawable.ico_close);
            iv_min1letter_tick = view.FindViewById<ImageView>(Resource.Id.iv_min1letter_tick);
            iv_min1letter_tick.SetImageResource(Resource.Drawable.ico_close);
            iv_min1Number_tick = view.FindViewById<ImageView>(Resource.Id.iv_min1Number_tick);
            iv_min1Number_tick.SetImageResource(Resource.Drawable.ico_close);
            iv_min1SpecialChar_tick = view.FindViewById<ImageView>(Resource.Id.iv_min1SpecialChar_tick);
            iv_min1SpecialChar_tick.SetImageResource(Resource.Drawable.ico_close);
            iv_noSpace_tick = view.FindViewById<ImageView>(Resource.Id.iv_noSpace_tick);
            iv_noSpace_tick.SetImageResource(Resource.Drawable.ico_close);

            FontHelper.SetStyle(inflater.Context, view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.tv_minChar), StringResource.at_least_8_characters, FontSizeType.Size18Pt, Portable.Enums.FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(inflater.Context, view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.tv_min1letter), StringResource.at_least_1_letter, FontSizeType.Size18Pt, Portable.Enums.FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(inflater.Context, view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.tv_min1number), StringResource.at_least_1_number, FontSizeType.Size18Pt, Portable.Enums.FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(inflater.Context, view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.tv_min1SpecialChar), StringResource.at_least_1_special_character, FontSizeType.Size18Pt, Portable.Enums.FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(inflater.Context, view.FindViewById<CustomWidgets.TextviewPrimary>(Resource.Id.tv_noSpace), StringResource.no_spaces, FontSizeType.Size18Pt, Portable.Enums.FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

            return view;
        }

        public void OnChanged(Java.Lang.Object p0)
        {
            // Values of any other type are ignored.
            if (p0 is PasswordValidationResult)
            {
                PasswordValidationResult validationResult = p0.JavaCast<PasswordValidationResult>();

                iv_minChar_tick.SetImageResource(GetValidationDrawable(validationResult, PasswordCriteria.MinChars));
                iv_min1letter_tick.SetImageResource(GetValidationDrawable(validationResult, PasswordCriteria.MinOneLetter));
                iv_min1Number_tick.SetImageResource(GetValidationDrawable(validationResult, PasswordCriteria.MinOneNumber));
                iv_min1SpecialChar_tick.SetImageResource(GetValidationDrawable(validationResult, PasswordCriteria.MinOneSpecialChar));
                iv_noSpace_tick.SetImageResource(GetValidationDrawable(validationResult, PasswordCriteria.NoSpaces));
            }
        }

        /// <summary>
        /// Returns ico_check when the view model's Content reports the rule as met, and ico_close
        /// otherwise. It relies on viewModel being set, which holds whenever OnChanged runs because
        /// observation starts only after the assignment.
        /// </summary>
        private int GetValidationDrawable(PasswordValidationResult validationResult, PasswordCriteria validationRule)
        {
            if (!viewModel.Content.HasMetValidationRule(validationResult.Result, validationRule))
            {
                return Resource.Drawable.ico_close;
            }

            return Resource.Drawable.ico_check;
        }
    }
}
