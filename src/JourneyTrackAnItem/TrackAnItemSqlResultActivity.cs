/*
 * Shows the result screen for a tracking number by reading a locally stored mail piece record, and
 * lets the user rename that item. OnCreate takes the tracking number and message from the intent,
 * or from saved state after recreation. It looks up the stored record by that number and builds
 * one of two layouts: an untracked first/second-class view, or a plain number-and-message view.
 * Tapping the label or its icon starts editing the alias. Done in the keyboard, or a tap on the
 * root, stops editing and writes the alias back to the store. The record is re-read from the store
 * at start and on every edit start and stop. Going back returns the last edited alias to the
 * caller as JSON in the activity result.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.NavigationCatalog;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Shared.Extensions;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.SqlLite;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.Accessibility;
using SelveTor.Droid.AppReview;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using Library.SelveTor.Portable.Tealium;

namespace SelveTor.Droid.JourneyTrackAnItem
{
    /// <summary>
    /// StateHidden keeps the keyboard closed when the screen opens. AdjustPan shifts the window
    /// instead of resizing the layout when the alias editor raises the keyboard.
    /// </summary>
    [Activity(WindowSoftInputMode = Android.Views.SoftInput.StateHidden | Android.Views.SoftInput.AdjustPan)]
    public class TrackAnItemSqlResultActivity : BaseActivity
    {
        /// <summary>
        /// The same key is used for the intent extra and for the saved-state bundle entry.
        /// </summary>
        public const string KeyTrackingNumber = "key_tracking_number";
        /// <summary>
        /// Used as the lookup reference into the local store on every alias edit. It stays null if
        /// neither the intent nor saved state supplies it.
        /// </summary>
        private string TrackingNumber;

        /// <summary>
        /// Like KeyTrackingNumber, this key serves as both intent extra and saved-state key.
        /// </summary>
        public const string KeyMessage = "key_message";
        /// <summary>
        /// Shown only in the non-first/second-class layout.
        /// </summary>
        private string Message;

        /// <summary>
        /// Created once in OnCreate and reused by the edit start and stop steps.
        /// </summary>
        private SqlNoTrackingAvailable sqlNoTrackingAvailable;
        private EditTextPrimary et_alias;
        private LinearLayout ll_root;
        private LinearLayout ll_alias;
        private TextviewPrimary tv_alias;
        private TextviewPrimary tv_tracking_number_value;
        private ImageView iv_alias;
        private ImageView iv_clear;
        /// <summary>
        /// Rebuilt on each completed edit. It stays null until StopEditingAlias gets past its
        /// guard, so a back press without an edit serializes null.
        /// </summary>
        private AliasInfo AliasInfo;

        /// <summary>
        /// The base class gets null here, so no view type is supplied for render tracking.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender => null;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout must be set before any of the FindViewById calls below.
            this.SetContentView(Resource.Layout.track_an_item_sql_result_activity);

            // Each extra is read once and then removed from the intent; a recreated activity
            // restores them from its saved state.
            if (IntentHelper.ContainsKey(Intent, KeyTrackingNumber))
            {
                TrackingNumber = Intent.GetStringExtra(KeyTrackingNumber);
                IntentHelper.ClearKey(Intent, KeyTrackingNumber);
            }
            else if (savedInstanceState != null)
            {
                TrackingNumber = savedInstanceState.GetString(KeyTrackingNumber);
            }

            if (IntentHelper.ContainsKey(Intent, KeyMessage))
            {
                Message = Intent.GetStringExtra(KeyMessage);
                IntentHelper.ClearKey(Intent, KeyMessage);
            }
            else if (savedInstanceState != null)
            {
                Message = savedInstanceState.GetString(KeyMessage);
            }

            sqlNoTrackingAvailable = new SqlNoTrackingAvailable();

            // This can be null when nothing is stored under the number. Later alias reads check
            // for null, but IsFirstOrSecondClass receives the value as is.
            MailPieces mailPieces = sqlNoTrackingAvailable.GetMailPiecesByReference(TrackingNumber);

            // Assigned only after the footer and alias setup below.
            TextviewPrimary tv_track_an_item_sql_result_activity_tracking_number;

            // Both branches build the same toolbar. Anonymous users get the guest footer and lose
            // the tracking header; signed-in users get the standard footer and the guest footer is
            // hidden.
            if (LoginTokenHelper.IsAnonymousUser)
            {
                // The back action goes through OnBackClicked so the alias result is set before
                // leaving.
                var toolbar = new CustomToolbar(this, StringResource.track,
                               null, null, false, () => { OnBackClicked(); });

                LinearLayout ll_tracking_header = FindViewById<LinearLayout>(Resource.Id.ll_tracking_header);
                if (ll_tracking_header != null)
                {
                    ll_tracking_header.Visibility = Android.Views.ViewStates.Gone;
                }

                LinearLayout ll_rl_layout_guestFooter = FindViewById<LinearLayout>(Resource.Id.ll_rl_layout_guestFooter);
                if (ll_rl_layout_guestFooter != null)
                {
                    ll_rl_layout_guestFooter.Visibility = Android.Views.ViewStates.Visible;
                }
                // Only one of guestFooter or footer is created per screen, depending on the login
                // state.
                guestFooter = new GuestFooter(this, FooterViewType.Track);
            }
            else
            {
                var toolbar = new CustomToolbar(this, StringResource.track,
                               null, null, false, () => { OnBackClicked(); });

                LinearLayout ll_rl_layout_guestFooter = FindViewById<LinearLayout>(Resource.Id.ll_rl_layout_guestFooter);
                if (ll_rl_layout_guestFooter != null)
                {
                    ll_rl_layout_guestFooter.Visibility = Android.Views.ViewStates.Gone;
                }

                footer = new Footer(this, FooterViewType.Track);
            }

            ll_root = FindViewById<LinearLayout>(Resource.Id.ll_root);
            // A tap anywhere on the root commits an in-progress alias edit; StopEditingAlias
            // ignores it otherwise.
            ll_root.Click += StopEditingAliasClick;
            ll_root.ImportantForAccessibility = Android.Views.ImportantForAccessibility.No;
            et_alias = FindViewById<EditTextPrimary>(Resource.Id.et_alias);
            ll_alias = FindViewById<LinearLayout>(Resource.Id.ll_alias);
            tv_alias = FindViewById<TextviewPrimary>(Resource.Id.tv_alias);

            iv_alias = FindViewById<ImageView>(Resource.Id.iv_alias);
            iv_alias.ImportantForAccessibility = Android.Views.ImportantForAccessibility.No;
            iv_clear = FindViewById<ImageView>(Resource.Id.iv_clear);
            // The clear button starts hidden and is shown only by Et_alias_TextChanged once the
            // editor holds text.
            iv_clear.Visibility = Android.Views.ViewStates.Gone;
            iv_clear.Click += Iv_clear_Click;

            // Signed-in users always get the rename row. Anonymous users get it only for
            // first/second-class items.
            if (LoginTokenHelper.IsAnonymousUser && !TrackingHelper.IsFirstOrSecondClass(mailPieces))
            {
                ll_alias.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                // The label starts as the placeholder text and is replaced below only when a
                // stored alias exists.
                FontHelper.SetStyle(Application, tv_alias, StringResource.your_item, FontSizeType.Large_Twenty_Eight, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
                tv_alias.Click += StartEditingAliasClick;
                iv_alias.Click += StartEditingAliasClick;

                et_alias.SetClearLineStyle(StringResource.your_item);
                FontHelper.SetStyle(Application, et_alias, StringResource.your_item, FontSizeType.Large_Twenty_Eight, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
                et_alias.EditorAction += EtAliasEditorAction;
                // Done raises EditorAction, which ends editing through EtAliasEditorAction.
                et_alias.ImeOptions = Android.Views.InputMethods.ImeAction.Done;
                // Invisible, unlike Gone, keeps the editor's layout space while the label row is
                // shown in its place.
                et_alias.Visibility = Android.Views.ViewStates.Invisible;
                et_alias.TextChanged += Et_alias_TextChanged;

                if (mailPieces != null && !string.IsNullOrEmpty(mailPieces.Alias))
                {
                    tv_alias.Text = mailPieces.Alias;
                    // Setting the editor text raises TextChanged, which shows the clear button, so
                    // the next lines hide it again.
                    et_alias.Text = mailPieces.Alias;
                    tv_alias.SetTextColor(ColorHelper.BlackHex2A2A2D);
                    iv_clear.Visibility = Android.Views.ViewStates.Gone;
                }

                // The comparison ignores case. An alias typed to match the placeholder in any
                // casing is announced like the placeholder, with only the button suffix. A real
                // alias gets a tracking-name prefix followed by a TalkBack pause.
                if (string.Equals(tv_alias.Text, StringResource.your_item, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    tv_alias.ContentDescription = tv_alias.Text + AccessibilityResource.button;
                }
                else
                {
                    tv_alias.ContentDescription = TalkBackHelper.SuffixTalkbackPause(AccessibilityResource.tracking_name) + tv_alias.Text + AccessibilityResource.button;
                }
            }

            tv_track_an_item_sql_result_activity_tracking_number = FindViewById<TextviewPrimary>(Resource.Id.tv_track_an_item_sql_result_activity_tracking_number);

            // For first/second-class items the roles of the two text views swap. The header view
            // shows the tracking number and the value view shows a fixed class label. An
            // untracked-service banner, a fixed message and a more-info row are added, and the
            // passed Message is not shown.
            if (TrackingHelper.IsFirstOrSecondClass(mailPieces))
            {
                //For Request First and Second Class
                FontHelper.SetStyle(Application, tv_track_an_item_sql_result_activity_tracking_number, TrackingNumber, FontSizeType.Regular_Eighteen, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

                tv_tracking_number_value = FindViewById<TextviewPrimary>(Resource.Id.tv_tracking_number_value);
                FontHelper.SetStyle(Application, tv_tracking_number_value, StringResource.first_or_second_class_item, FontSizeType.Regular_Eighteen, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

                View ll_track_an_item_result_activity_untracked_service_background = FindViewById<LinearLayout>(Resource.Id.ll_track_an_item_sql_result_activity_untracked_service_background);
                TextviewPrimary tv_track_an_item_result_activity_untracked_service_text = FindViewById<TextviewPrimary>(Resource.Id.tv_track_an_item_sql_result_activity_untracked_service_text);

                ll_track_an_item_result_activity_untracked_service_background.Visibility = Android.Views.ViewStates.Visible;
                ll_track_an_item_result_activity_untracked_service_background.SetBackgroundResource(Resource.Drawable.shape_rounded_corners_gainsboro_8dp);
                tv_track_an_item_result_activity_untracked_service_text.Text = StringResource.untracked_service;
                tv_track_an_item_result_activity_untracked_service_text.TextSize = 16f;
                tv_track_an_item_result_activity_untracked_service_text.SetTextColor(ResourcesHelper.GetColor(this, Resource.Color.RM_Black_1920));

                TextviewPrimary tv_track_an_item_sql_result_activity_first_or_second_class = FindViewById<TextviewPrimary>(Resource.Id.tv_track_an_item_sql_result_activity_message);
                FontHelper.SetStyle(Application, tv_track_an_item_sql_result_activity_first_or_second_class, StringResource.this_is_a_first_or_second_class_, FontSizeType.Regular_Eighteen, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

                TextviewPrimary tv_track_an_item_track_an_item_sql_result_activity_more_info = FindViewById<TextviewPrimary>(Resource.Id.tv_track_an_item_sql_result_activity_more_info);
                FontHelper.SetStyle(Application, tv_track_an_item_track_an_item_sql_result_activity_more_info, StringResource.more_info, FontSizeType.Regular_Eighteen, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

                FindViewById<ImageView>(Resource.Id.iv_track_an_item_sql_result_activity_info).SetImageResource(Resource.Drawable.forward_arrow, ColorHelper.RedHexD40918);

                // Each tap shows a new DeliveryInfoFragment under the tag "consentDialog".
                FindViewById<LinearLayout>(Resource.Id.tv_track_an_item_sql_result_activity_more_info_root).Click += (object c, System.EventArgs e) =>
                {
                    AndroidX.Fragment.App.FragmentTransaction fragTransaction = SupportFragmentManager.BeginTransaction();
                    DeliveryInfoFragment consentdialog = new DeliveryInfoFragment();
                    consentdialog.Show(fragTransaction, "consentDialog");
                };
            }
            else
            {
                //For Request MainStream Items
                FontHelper.SetStyle(Application, tv_track_an_item_sql_result_activity_tracking_number, StringResource.tracking_number, FontSizeType.Large_Twenty_Four, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

                tv_tracking_number_value = FindViewById<TextviewPrimary>(Resource.Id.tv_tracking_number_value);
                FontHelper.SetStyle(Application, tv_tracking_number_value, TrackingNumber, FontSizeType.Regular_Eighteen, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);

                TextviewPrimary tv_track_an_item_sql_result_activity_message = FindViewById<TextviewPrimary>(Resource.Id.tv_track_an_item_sql_result_activity_message);
                // Message may be null here when neither the intent nor saved state supplied it.
                FontHelper.SetStyle(Application, tv_track_an_item_sql_result_activity_message, Message, FontSizeType.Regular_Eighteen, FontFaceType.Regular, ColorHelper.BlackHex2A2A2D);
            }

            // The review prompt is only for signed-in users, and only when the review manager
            // allows it.
            if (!LoginTokenHelper.IsAnonymousUser &&
                AppReviewManager.Instance.ShouldDialogBeShown())
            {
                new EnjoyingOurAppDialog(this, true).Show();
            }
        }

        /// <summary>
        /// Only the editor is emptied, and TextChanged then hides this button. Nothing is stored
        /// until StopEditingAlias runs.
        /// </summary>
        private void Iv_clear_Click(object sender, System.EventArgs e)
        {
            this.et_alias.Text = "";
        }

        /// <summary>
        /// e.Text is the new content, so the clear button is visible exactly while the editor holds
        /// at least one character.
        /// </summary>
        private void Et_alias_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Text.ToString()))
            {
                iv_clear.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                iv_clear.Visibility = Android.Views.ViewStates.Visible;
            }
        }

        /// <summary>
        /// Both values are saved because OnCreate removes them from the intent on first read. A
        /// recreated activity can only find them here.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(KeyTrackingNumber, TrackingNumber);
            outState.PutString(KeyMessage, Message);
        }

        /// <summary>
        /// Detaches the handlers attached in OnCreate.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            ll_root.Click -= StopEditingAliasClick;
            tv_alias.Click -= StartEditingAliasClick;
            iv_alias.Click -= StartEditingAliasClick;
            et_alias.EditorAction -= EtAliasEditorAction;
            et_alias.TextChanged -= Et_alias_TextChanged; ;
            iv_clear.Click -= Iv_clear_Click;
        }

        /// <summary>
        /// The result is always Ok and carries AliasInfo as JSON under
        /// TrackAnItemResultActivity.KeyRefreshAlias. When no edit completed, AliasInfo is still
        /// null.
        /// </summary>
        void SetResultIntent()
        {
            Intent intent = new Intent();

            intent.PutExtra(TrackAnItemResultActivity.KeyRefreshAlias,
                JsonHelper.Serialize(AliasInfo));

            SetResult(Result.Ok, intent);
        }
        /// <summary>
        /// Records the overlay view for tracking before showing the rename hint tooltip.
        /// </summary>
        void ShowTooltip()
        {
            TealiumHelper.TrackView(Application, TealiumViewType.Anon_TrackAnItemResultAliasOverlay);

            TooltipDialog.Show(this, null, StringResource.want_to_give_your_item_);
        }

        /// <summary>
        /// e.ActionId is not checked, so any editor action, not only Done, ends editing.
        /// </summary>
        void EtAliasEditorAction(object sender, Android.Widget.TextView.EditorActionEventArgs e)
        {
            StopEditingAlias();
        }

        /// <summary>
        /// Hides the label row (Invisible, which StopEditingAlias uses as its editing marker) and
        /// loads the stored alias into the editor, dropping any earlier unsaved text. The caret
        /// placement and keyboard are posted so they run after the editor has become visible.
        /// </summary>
        private void StartEditingAlias()
        {
            ll_alias.Visibility = Android.Views.ViewStates.Invisible;
            MailPieces mailPieces = sqlNoTrackingAvailable.GetMailPiecesByReference(TrackingNumber);
            if (mailPieces != null)
            {
                et_alias.Text = mailPieces.Alias;
            }
            et_alias.Post(() =>
            {
                et_alias.SetSelection(et_alias.Text.Length);
                KeyboardHelper.Show(this, et_alias);
            });
            et_alias.Visibility = Android.Views.ViewStates.Visible;
        }

        /// <summary>
        /// Setting ll_alias to Invisible is how StartEditingAlias marks editing in progress, and
        /// this guard checks for it. Root taps while not editing do nothing, and so does any call
        /// when the row is Gone for anonymous non-first/second-class items.
        /// </summary>
        private void StopEditingAlias()
        {
            if (ll_alias.Visibility == Android.Views.ViewStates.Visible || ll_alias.Visibility == Android.Views.ViewStates.Gone)
                return;

            //clear alias
            AliasInfo = new AliasInfo();

            // The keyboard is dismissed before the text is normalized and the editor hidden.
            KeyboardHelper.DismissKeyboard(this);

            //remove multiple blanks with single blank and trim end result
            et_alias.Text = Utilities.RemoveMultipleSpaces(et_alias.Text.Trim());

            et_alias.Visibility = Android.Views.ViewStates.Invisible;

            // The record is re-read at this point. If it is missing, nothing is stored and
            // AliasInfo keeps a null id and alias.
            MailPieces mailPieces = sqlNoTrackingAvailable.GetMailPiecesByReference(TrackingNumber);

            if (mailPieces != null)
            {
                //update alias
                mailPieces.Alias = et_alias.Text;
                // The cleaned text is persisted, including an empty string when the user cleared
                // it.
                sqlNoTrackingAvailable.UpdateAlias(mailPieces);

                AliasInfo.MailPieceId = mailPieces.MailPieceId;
                AliasInfo.Alias = et_alias.Text;
            }

            // An empty alias puts the placeholder back on the label and sends the mail piece id as
            // the alias. For example, clearing the text returns AliasInfo with Alias equal to
            // MailPieceId.
            if (string.IsNullOrEmpty(et_alias.Text))
            {
                tv_alias.Text = StringResource.your_item;
                AliasInfo.Alias = AliasInfo.MailPieceId;
            }
            else
            {
                tv_alias.Text = et_alias.Text;
            }

            // This uses the same announcement rule as OnCreate, applied to the label's new text.
            if (string.Equals(tv_alias.Text, StringResource.your_item, System.StringComparison.InvariantCultureIgnoreCase))
            {
                tv_alias.ContentDescription = tv_alias.Text + AccessibilityResource.button;
            }
            else
            {
                tv_alias.ContentDescription = TalkBackHelper.SuffixTalkbackPause(AccessibilityResource.tracking_name) + tv_alias.Text + AccessibilityResource.button;
            }

            // Accessibility focus returns to the label once the editor is hidden.
            TalkBackHelper.SendFocus(tv_alias);
            ll_alias.Visibility = Android.Views.ViewStates.Visible;

            // The editor is now hidden, so the clear button goes too, even though the text change
            // above may have shown it.
            iv_clear.Visibility = Android.Views.ViewStates.Gone;
        }

        /// <summary>
        /// The result must be set before the base back handling finishes the activity.
        /// </summary>
        public override void OnBackClicked()
        {
            SetResultIntent();
            base.OnBackClicked();
        }

        /// <summary>
        /// Adapts the click event signature to StartEditingAlias.
        /// </summary>
        private void StartEditingAliasClick(object sender, System.EventArgs e) => StartEditingAlias();
        
        /// <summary>
        /// Adapts the click event signature to StopEditingAlias.
        /// </summary>
        private void StopEditingAliasClick(object sender, System.EventArgs e) => StopEditingAlias();
    }
}
