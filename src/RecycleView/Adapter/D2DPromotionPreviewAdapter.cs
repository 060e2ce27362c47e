/*
 * Shows promotions as cards in a RecyclerView, each with an optional title, a message, an image
 * and an optional action button. Every row uses the same layout and holder. Binding changes the
 * styling depending on whether the promotion has a title. Binding also rebuilds the button, and
 * its click handler first dismisses the hosting bottom sheet and then navigates. Navigation goes
 * to a deep link, an external URL or an internal journey, depending on what the promotion carries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Uri = Android.Net.Uri;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Button;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Utils;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter.Base;
using Library.SelveTor.Shared.Helper;
using AndroidX.Fragment.App;

namespace SelveTor.Droid.RecycleView.Adapter
{
    /// <summary>
    /// Adapter over a caller-owned promotion list; ItemCount reads the list live, so the caller
    /// must notify the adapter after changing it.
    /// </summary>
    class D2DPromotionPreviewAdapter : RecyclerView.Adapter
    {
        private Activity _activity;
        private readonly List<Promotion> _promotions;
        private BottomSheetDialogFragment _dialogFragment;
        /// <summary>
        /// Reassigned on every bind that creates a button, so it only ever refers to the last
        /// button built across all rows.
        /// </summary>
        private MaterialButton _button;

        public D2DPromotionPreviewAdapter(List<Promotion> promotions,
            Activity activity,
            BottomSheetDialogFragment dialogFragment,
            System.Action refreshMessages = null)
        {
            _promotions = promotions;
            _activity = activity;
            _dialogFragment = dialogFragment;
        }

        public override int GetItemViewType(int position)
        {
            // An out-of-range position is only reported to analytics; the single layout id is
            // still returned, so no row ever gets a different view type.
            if (position < 0 || position >= _promotions.Count)
            {
                SentryAnalyticsHelper.TrackEvent(this.GetType(), "'pos' is out of range of '_promotions' list.");
            }

            return Resource.Layout.promotion_preview_layout;
        }

        public override int ItemCount => _promotions.Count;

        public override RecyclerView.ViewHolder? OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // viewType is ignored, because GetItemViewType only ever returns this one layout.
            return new D2DPromotionPreviewLayoutViewHolder(LayoutInflater
                .From(parent?.Context)?.Inflate(Resource.Layout.promotion_preview_layout,
                    parent,
                    false));
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder? holder, int position)
        {
            // A null or empty list leaves the holder exactly as it was last bound.
            if (_promotions == null || _promotions.Count == 0)
            {
                return;
            }

            var model = _promotions[position];

            if (model != null)
            {
                if (holder is D2DPromotionPreviewLayoutViewHolder customHolder)
                {
                    // Untitled promotions get a compact look: no title row, a smaller black
                    // message, and no rounded background on the image, so its corners stay square.
                    if (string.IsNullOrWhiteSpace(model.Title))
                    {
                        customHolder.Title.Visibility = ViewStates.Gone;
                        FontHelper.SetStyle(
                            _activity?.ApplicationContext, 
                            customHolder.Message, 
                            model.Text, 
                            FontSizeType.Size14, 
                            FontFaceType.Book, 
                            ColorHelper.BlackHex000000);

                        // Clearing the background and clipping is needed because a recycled holder
                        // may still carry the rounded outline from a titled promotion.
                        customHolder.ImageView.Background = null;
                        customHolder.ImageView.ClipToOutline = false;
                    }
                    else
                    {
                        customHolder.Title.Visibility = ViewStates.Visible;
                        FontHelper.SetStyle(
                            _activity?.ApplicationContext,
                            customHolder.Title,
                            model.Title,
                            FontSizeType.Size20,
                            FontFaceType.Bold,
                            ColorHelper.BlackHex000000);

                        // A new rounded drawable is made on each bind. With ClipToOutline on, the
                        // image is cut to the drawable's 4dp-radius outline.
                        var drawable = CreateARoundedDrawableResource();
                        customHolder.ImageView.Background = drawable;
                        customHolder.ImageView.ClipToOutline = true;

                        FontHelper.SetStyle(
                            _activity?.ApplicationContext,
                            customHolder.Message,
                            model.Text,
                            FontSizeType.Size16,
                            FontFaceType.Book,
                            ColorHelper.RMGreyHex404044);
                    }

                    // A bitmap is set only when bytes are present; a factor of 1.0 asks for no
                    // scaling.
                    if (model.ImageBytes != null)
                    {
                        var convertedImage = ConvertionHelper.ConvertByteArrayToBitmapScaledByFactor(model.ImageBytes, 1.0F);
                        customHolder.ImageView.SetImageBitmap(convertedImage);
                    }
                    // Centre-crop fills the image view and trims any overflow, in both the titled
                    // and untitled layouts.
                    customHolder.ImageView.SetScaleType(ImageView.ScaleType.CenterCrop);

                    customHolder.LinearLayoutTop.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);
                    customHolder.LinearLayoutBottom.SetBackgroundColor(ColorHelper.WhiteHexFFFFFF);

                    // Buttons from an earlier bind are removed before a fresh one is added, so a
                    // recycled holder shows at most one button. _button always holds only the most
                    // recent one.
                    for (int i = customHolder.LinearLayoutBottom.ChildCount - 1; i >= 0; i--)
                    {
                        if (customHolder.LinearLayoutBottom.GetChildAt(i) is MaterialButton)
                        {
                            customHolder.LinearLayoutBottom.RemoveViewAt(i);
                        }
                    }

                    // The button type decides whether a button exists at all; text and navigation
                    // data are optional and are only read when a button exists.
                    if (model?.ButtonTypeId != null)
                    {
                        _button = GenerateCustomButton(_activity, model.ButtonTypeId, model.ButtonText);
                        // The lambda captures this bind's model, so each button navigates with the
                        // data of the promotion it was built for.
                        _button.Click += (c, e) =>
                        {
                            _dialogFragment?.Dismiss();

                            // The navigation value is split on '|'. For "a | b", the split gives
                            // fbLink "a" and webLink "b" after trimming. A value without '|' gives
                            // a null webLink, so it takes the plain-URL branch below.
                            string[]? parts = model.ButtonNavigationUrl?.Split('|');
                            string? fbLink = parts?.FirstOrDefault()?.Trim();
                            string? webLink = parts?.Skip(1).FirstOrDefault()?.Trim();

                            // Called for legacy promos.
                            if (!string.IsNullOrWhiteSpace(fbLink) && !string.IsNullOrWhiteSpace(webLink))
                            {
                                // Workaround to not show 'Turn on notifications?'/'Enable alerts?' modal to users caused by
                                // the modified 'web-modal.html' in FB.
                                var path = $"fb://facewebmodal/f?href=" + fbLink;

                                try
                                {
                                    // Workaround to prevent app being launched in a single task, 
                                    // therefore not causing to navigate backwards to the app on back button press.
                                    var intent = new Intent(Intent.ActionView, Uri.Parse(path));
                                    // The intent is limited to one fixed package. If that package
                                    // is not installed, the framework throws
                                    // ActivityNotFoundException and the first part is opened as an
                                    // ordinary link instead.
                                    intent.SetPackage("com.facebook.katana");
                                    intent.AddFlags(ActivityFlags.NewTask);
                                    _activity.StartActivity(intent);
                                }
                                catch (ActivityNotFoundException)
                                {
                                    // In the deep-link branch, only the first part is ever opened;
                                    // the second part only decides that this branch is taken.
                                    LinkHelper.OpenUrl(_activity, fbLink);
                                }
                                catch (System.Exception ex)
                                {
                                    SentryAnalyticsHelper.TrackException(this.GetType(), ex);
                                    LinkHelper.OpenUrl(_activity, fbLink);
                                }
                            }
                            else
                            {
                                // Navigation should be either opening a website or navigating through the internal journey.
                                if (!string.IsNullOrWhiteSpace(model.ButtonNavigationUrl))
                                {
                                    // A URL takes priority over a journey; the journey is only
                                    // used when the navigation value is empty or whitespace.
                                    LinkHelper.OpenUrl(_activity, model.ButtonNavigationUrl);
                                }
                                else if (model.ButtonJourneyTypeId != null)
                                {
                                    // The null-conditional invoke means a journey id that yields
                                    // no action does nothing after the sheet has been dismissed.
                                    InternalJourneyLink.CreateInternalJourneyAction(_activity, FooterViewType.Primary, model.ButtonJourneyTypeId)?.Invoke();
                                }
                            }
                        };

                        customHolder.LinearLayoutBottom.AddView(_button);
                    }
                }
            }
        }
        
        /// <summary>
        /// Starts from a plain MaterialButton, so a button type that matches no case still gets a
        /// basic button with the given text.
        /// </summary>
        private MaterialButton GenerateCustomButton(Activity activity, PromotionButtonType buttonTypeId, string? buttonText)
        {
            var materialButton = new MaterialButton(activity);

            switch (buttonTypeId)
            {
                // Primary buttons fill the row width, sit below a top margin taken from a
                // dimension resource, and show a white arrow icon before the text.
                case PromotionButtonType.RMButtonPrimary:
                    materialButton = new RMButtonPrimary(activity);
                    LinearLayout.LayoutParams buttonTypeParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);
                    int buttonTypeTopMargin = (int)ResourcesHelper.GetDimension(_activity, Resource.Dimension.dialogFragmentPromotionsIconTopMargin);
                    buttonTypeParams.SetMargins(0, buttonTypeTopMargin, 0, 0);
                    materialButton.LayoutParameters = buttonTypeParams;

                    materialButton.Icon = ResourcesHelper.GetDrawable(activity, Resource.Drawable.ic_arrow_white);
                    materialButton.IconGravity = MaterialButton.IconGravityTextStart;
                    break;
                case PromotionButtonType.RMButtonSecondary:
                    // Secondary buttons keep the layout parameters the bottom layout gives them
                    // when added.
                    materialButton = new RMButtonSecondary(activity);
                    break;
                case PromotionButtonType.RMButtonTertiary:
                    // Tertiary buttons wrap their content and drop all padding.
                    materialButton = new RMButtonTertiary(activity);
                    LinearLayout.LayoutParams buttonParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
                    materialButton.LayoutParameters = buttonParams;

                    materialButton.SetPadding(0, 0, 0, 0);
                    break;
            }

            materialButton.Text = buttonText;

            return materialButton;
        }

        /// <summary>
        /// Builds a white rectangle with a 1px white stroke and a 4dp corner radius converted to
        /// pixels for the current screen density.
        /// </summary>
        private Drawable CreateARoundedDrawableResource()
        {
            GradientDrawable gradientDrawable = new GradientDrawable();
            gradientDrawable.SetShape(ShapeType.Rectangle);
            gradientDrawable.SetStroke(1, ColorHelper.WhiteHexFFFFFF);

            gradientDrawable.SetCornerRadius((float)ConvertionHelper.DensityToPixels(_activity?.ApplicationContext, 4F));

            gradientDrawable.SetColor((int)ColorHelper.WhiteHexFFFFFF);
            return gradientDrawable;
        }
    }
}
