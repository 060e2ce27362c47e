/*
 * Shows a full-screen picture of the back of a card, picking one of three images and captions from
 * boolean flags passed in the launching intent. OnCreate reads each flag once from the intent and
 * clears it, and on re-creation the saved instance state overrides those values. It then applies
 * the flags in order, so when more than one is true the last one decides the image and text.
 * OnSaveInstanceState writes the same three flags back under the same keys, and the close button
 * finishes the activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.Enums;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Shared.Helper;

namespace SelveTor.Droid.JourneyRedelivery
{
    [Activity(Theme = "@style/StatusBarTranslucentTheme")]
    public class RedeliveryCardActivity : Activity
    {
        /// <summary>
        /// The same three strings serve as intent extra keys and as saved-state keys, so callers
        /// and the save/restore code must both use these fields.
        /// </summary>
        public static string KeyCard1 = "key_card_1";
        public static string KeyCard2 = "key_card_2";
        public static string KeyCard3 = "key_card_3";

        ImageviewPrimary iv_redelivery_card;

        TextviewPrimary tv_redelivery_card;

        ButtonNoBackground btn_close;

        LinearLayout iv_redelivery;

        /// <summary>
        /// All three are false by default; if no key is present and there is no saved state, this
        /// code sets no image or caption and only the static titles are styled.
        /// </summary>
        bool isCard1;
        bool isCard2;
        bool isCard3;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_redelivery_card);

            // A key present with no boolean value reads as true. Each key is cleared after reading;
            // a recreated activity restores the choice from its saved state.
            if (IntentHelper.ContainsKey(Intent, KeyCard1))
            {
                isCard1 = Intent.GetBooleanExtra(KeyCard1, true);
                IntentHelper.ClearKey(Intent, KeyCard1);
            }
            if (IntentHelper.ContainsKey(Intent, KeyCard2))
            {
                isCard2 = Intent.GetBooleanExtra(KeyCard2, true);
                IntentHelper.ClearKey(Intent, KeyCard2);
            }
            if (IntentHelper.ContainsKey(Intent, KeyCard3))
            {
                isCard3 = Intent.GetBooleanExtra(KeyCard3, true);
                IntentHelper.ClearKey(Intent, KeyCard3);
            }
            if (savedInstanceState != null)
            {
                // Each lookup uses the intent-derived value as its default, so a missing saved key
                // keeps what the intent gave; for example, card 2 true in the intent and no saved
                // card 2 key leaves isCard2 true.
                isCard1 = savedInstanceState.GetBoolean(KeyCard1, isCard1);
                isCard2 = savedInstanceState.GetBoolean(KeyCard2, isCard2);
                isCard3 = savedInstanceState.GetBoolean(KeyCard3, isCard3);
            }
            iv_redelivery_card = FindViewById<ImageviewPrimary>(Resource.Id.imageview_redelivery_card);
            tv_redelivery_card = FindViewById<TextviewPrimary>(Resource.Id.textview_redelivery_card);

            // These checks are not exclusive: with isCard1 and isCard3 both true, the card 1 image
            // and caption are set and then replaced by card 3's.
            if (isCard1)
            {
                iv_redelivery_card.SetImageResource(Resource.Drawable.something_for_you_26x3x_back_1);

                FontHelper.SetStyle(this, tv_redelivery_card, StringResource.this_is_the_back_of_a_something_for_you_card, FontSizeType.Small, FontFaceType.Normal,
                    ColorHelper.WhiteHexFFFFFF);
            }

            if (isCard2)
            {
                iv_redelivery_card.SetImageResource(Resource.Drawable.something_for_you_26x3x_back_2);

                // Card 2 is the only one with a different caption; cards 1 and 3 share the same
                // caption text and differ only in image.
                FontHelper.SetStyle(this, tv_redelivery_card, StringResource.if_you_have_a_reference_number_, FontSizeType.Small, FontFaceType.Normal,
                    ColorHelper.WhiteHexFFFFFF);
            }

            if (isCard3)
            {
                iv_redelivery_card.SetImageResource(Resource.Drawable.something_for_you_26x3x_back_3);

                FontHelper.SetStyle(this, tv_redelivery_card, StringResource.this_is_the_back_of_a_something_for_you_card, FontSizeType.Small, FontFaceType.Normal,
                    ColorHelper.WhiteHexFFFFFF);
            }

            iv_redelivery = FindViewById<LinearLayout>(Resource.Id.linearlayout_redelivery);
            iv_redelivery.SetBackgroundColor(ColorHelper.BlackHex2A2A2D);

            btn_close = FindViewById<ButtonNoBackground>(Resource.Id.buttonnobackground_close);
            FontHelper.SetStyle(this, btn_close, StringResource.close, FontSizeType.Standard, FontFaceType.Normal, ColorHelper.WhiteHexFFFFFF);
            btn_close.Click += (c, e) =>
            {
                TransitionHelper.Finish(this);
            };

            TextviewPrimary textviewPrimary_something_for_you = FindViewById<TextviewPrimary>(Resource.Id.textviewPrimary_something_for_you);
            FontHelper.SetStyle(this, textviewPrimary_something_for_you, StringResource.something_for_you, FontSizeType.Large, FontFaceType.Bold,
                ColorHelper.WhiteHexFFFFFF);

            TextviewPrimary textviewPrimary_back_of_card = FindViewById<TextviewPrimary>(Resource.Id.textviewPrimary_back_of_card);
            FontHelper.SetStyle(this, textviewPrimary_back_of_card, StringResource.back_of_the_card, FontSizeType.LargePlus, FontFaceType.Bold,
                ColorHelper.WhiteHexFFFFFF);
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // The flags have to be saved here because OnCreate removed their keys from the intent
            // after reading them, so a re-created activity could not read them from the intent
            // again.
            outState.PutBoolean(KeyCard1, isCard1);
            outState.PutBoolean(KeyCard2, isCard2);
            outState.PutBoolean(KeyCard3, isCard3);
        }
    }
}
