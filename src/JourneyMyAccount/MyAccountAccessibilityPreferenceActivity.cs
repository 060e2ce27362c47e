/*
 * Shows a screen where the user turns two accessibility delivery preferences (knock louder and
 * wait longer) on or off and saves them through DeliveryPreferenceService. On create it starts a
 * load that fetches the available preference types and the user's saved preferences. Both lists
 * are filtered to the accessibility_needs type and handed to the RecyclerView adapter. The load
 * also records the saved entries as a baseline list and sets matching knock/wait flags on both the
 * adapter and the activity. On save, the adapter's current flags are compared with that baseline
 * by Value: new entries are posted in one call and removed ones are deleted one by one. The shared
 * saveFailed flag then decides whether the screen closes with Result.Ok.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using SelveTor.Droid.Base;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using SelveTor.Droid.RecycleView.Adapter;
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.LorviTra;
using Library.SelveTor.Shared.Tealium;

namespace SelveTor.Droid.JourneyMyAccount
{
    /// <summary>
    /// Portrait only; the soft keyboard starts hidden and the window resizes around it when it
    /// opens.
    /// </summary>
    [Activity(ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.StateHidden | SoftInput.AdjustResize)]
    public class MyAccountAccessibilityPreferenceActivity : MyAccountBaseActivity
    {
        public const int AccessibilityPreferenceRequestCode = 1;
        /// <summary>
        /// Extra name read in OnCreate; its value is parsed as a JSON DeliveryPreferenceModel.
        /// </summary>
        public const string AccessibilityPreferenceModelIntentKey = "AccessibilityPreferenceModelIntentKey";
        /// <summary>
        /// Extra put on the result Intent after a save in which at least one post or delete ran and
        /// none failed.
        /// </summary>
        public const string AccessibilityPreferenceSavedIntentKey = "AccessibilityPreferenceSavedIntentKey";
        private RecyclerView recyclerview;
        private MyAccountAccessibilityPreferencesAdapter accessibilityPreferencesAdapter;
        /// <summary>
        /// Created in OnCreate before any request is made. Every load, post and delete goes through
        /// this instance, and its status event hides the loading dialog.
        /// </summary>
        private DeliveryPreferenceService _accessibilityPreferenceService;
        /// <summary>
        /// Full response of preference types from the server, before filtering.
        /// </summary>
        private List<DeliveryPreferencesModel> _accessibilityTypesResponse;
        /// <summary>
        /// Subset of the types whose Type equals accessibility_needs; these become the adapter's
        /// rows.
        /// </summary>
        private List<DeliveryPreferencesModel> accessibilityTypes;
        /// <summary>
        /// Cleared at the start of each save and set to true by PostPreferences or DeletePreference
        /// when a response is null or not successful.
        /// </summary>
        private bool saveFailed;
        /// <summary>
        /// Which view is reported depends on the settings flag: UpdateAddress when the delivery
        /// preferences menu option is off, otherwise DeliveryPreferencesAndAddress.
        /// </summary>
        public override TealiumViewType ViewToTrackOnRender
        {
            get
            {
                if (LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption == false)
                {
                    return TealiumViewType.UpdateAddress;
                }
                return TealiumViewType.DeliveryPreferencesAndAddress;
            }
        }
        protected override string PageTitle => StringResource.address;

        protected override int ContentViewId => Resource.Layout.activity_my_account_access;

        /// <summary>
        /// Baseline of the accessibility preferences saved on the server, as of the last successful
        /// load. SaveDeliveryPreference compares the adapter's switches against it to decide what
        /// to post and what to delete.
        /// </summary>
        List<DeliveryPreferenceModel> accessibilityPreferenceList = new List<DeliveryPreferenceModel>();
        /// <summary>
        /// Activity copies of the flags, written only during a load. OnBackClicked compares the
        /// adapter's live flags with these to detect toggles that have not been saved.
        /// </summary>
        public bool isKnockPreferenceSet { get; set; }
        public bool isWaitPreferenceSet { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The FindViewById lookups below search the layout set here.
            SetContentView(Resource.Layout.my_account_delivery_preferences);

            global::SelveTor.Droid.General.CustomToolbar customToolbar = new global::SelveTor.Droid.General.CustomToolbar(this, StringResource.manage_account);

            _accessibilityPreferenceService = new DeliveryPreferenceService(HttpClientHelper.Instance, BaseHelper.CreateHttpHelperModel(), 30);
            // Subscribed before any request so that every status the service reports can dismiss
            // the loading dialog.
            _accessibilityPreferenceService.OnApiStatusUpdate += DeliveryPreferenceService_OnApiStatusUpdate;

            if (IntentHelper.ContainsKey(Intent, AccessibilityPreferenceModelIntentKey))
            {
                // A malformed JSON extra is only reported to Sentry; the screen still opens.
                try
                {
                    _ = JsonHelper.Deserialize<DeliveryPreferenceModel>(Intent.GetStringExtra(AccessibilityPreferenceModelIntentKey));
                }
                catch (Exception e)
                {
                    SentryAnalyticsHelper.TrackException(GetType(), e, nameof(OnCreate));
                }
            }

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.accessibility_label), StringResource.accessibility, FontSizeType.ExtraLarge, FontFaceType.Bold, ColorHelper.BlackHex2A2A2D);
            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.accessibility_long_text), StringResource.if_you_have_a_mobility_and_or_hearing_impairment_, FontSizeType.Medium, FontFaceType.Regular, ColorHelper.RMGreyHex404044);

            recyclerview = FindViewById<RecyclerView>(Resource.Id.recyclerview);

            // The null-conditional calls mean that if the layout has no RecyclerView, no layout
            // manager or adapter is attached.
            recyclerview?.SetLayoutManager(new LinearLayoutManager(this));

            // The adapter must exist before the load starts, because the load calls UpdateTable
            // and UpdatePreferenceTable on it.
            accessibilityPreferencesAdapter = new MyAccountAccessibilityPreferencesAdapter(this);
            recyclerview?.SetAdapter(accessibilityPreferencesAdapter);

            // Started without awaiting so OnCreate returns at once; the loading dialog stays up
            // while the requests run.
            _ = GetaccessibilityTypes();


            // Only the terms phrase inside the sentence becomes a link; tapping it opens the terms
            // bottom sheet.
            var delivertTermsCTA = HyperlinkHelper.Create(StringResource.by_continuing_you_are_accepting_our_delivery_, StringResource.delivery_preferences_terms, () => { ShowAccessibilityTermsAndConditions(); });
            FindViewById<TextviewPrimary>(Resource.Id.delivery_preferences_tandCPreAccessibilityLayout).SetTextLink(StringResource.by_continuing_you_are_accepting_our_delivery_, ColorHelper.BlackHex2A2A2D, ColorHelper.RedHexD40918, delivertTermsCTA);

            var setDeliveryOptions = FindViewById<ButtonPrimary>(Resource.Id.btn_deliveryPreferences);
            setDeliveryOptions.Text = StringResource.save;
            // Each tap starts a new save without awaiting it.
            setDeliveryOptions.Click += (c, e) => { _ = SaveDeliveryPreference(); };
        }

        private void DeliveryPreferenceService_OnApiStatusUpdate(object sender, ApiCallStatus e)
        {
            // Any status other than the enum's default value hides the loading dialog; the default
            // value leaves it showing.
            if (e != default(ApiCallStatus))
            {
                HideLoadingDialog();
            }
        }

        /// <summary>
        /// Runs its requests only when ShowDeliveryPreferencesMenuOption is false. It refreshes the
        /// adapter's type rows and then its saved-preference rows. It does not touch the baseline
        /// list or the knock/wait flags.
        /// </summary>
        private async Task GetDeliveryPreferenceAsync()
        {
            if (LorviTraGeneralSettingsManager.Instance.ShowDeliveryPreferencesMenuOption == false)
            {
                ShowLoadingDialog();
                var result = await _accessibilityPreferenceService.GetDeliveryPreferencesAsync();
                _accessibilityTypesResponse = result.ResponseBody;
                // For example, if the server returns five types and two of them have Type
                // accessibility_needs, only those two are passed to the adapter.
                accessibilityTypes = _accessibilityTypesResponse?.Where(x => x.Type == StringResource.accessibility_needs).ToList();
                if (result != null && result.IsSuccess)
                {
                    if (_accessibilityTypesResponse != null)
                    {
                        accessibilityPreferencesAdapter.UpdateTable(accessibilityTypes, recyclerview);
                    }
                }
                var deliveryPreferences = await _accessibilityPreferenceService.GetDeliveryPreferenceAsync();
                var deliveryPreferenceModel = deliveryPreferences.ResponseBody;
                if (deliveryPreferences != null && deliveryPreferences.IsSuccess && deliveryPreferences.ResponseBody != null)
                {
                    // Overwrites the response's own list in place so that only accessibility
                    // entries reach the adapter.
                    deliveryPreferenceModel.DeliveryPreferenceModel = deliveryPreferenceModel.DeliveryPreferenceModel.Where(x => x.Type == StringResource.accessibility_needs).ToList();
                    accessibilityPreferencesAdapter.UpdatePreferenceTable(deliveryPreferenceModel?.DeliveryPreferenceModel, recyclerview);
                }
            }
        }

        private void ShowAccessibilityTermsAndConditions()
        {
            // The terms sheet is the same fragment used for the safe-place delivery preferences.
            MyAccountSafeplaceDeliveryPreferencesFragment accessiblityBottomSheetDialog = new MyAccountSafeplaceDeliveryPreferencesFragment();
            accessiblityBottomSheetDialog.Show(SupportFragmentManager, "DeliveryPreferenceBottomSheetDialog");
        }

        public override void OnBackClicked()
        {
            // For example, if the load found knock louder saved and the user switched it off, the
            // adapter flag is false and the activity flag is true, so the warning dialog appears.
            if (accessibilityPreferencesAdapter.isWaitPreferenceSet != isWaitPreferenceSet || accessibilityPreferencesAdapter.isKnockPreferenceSet != isKnockPreferenceSet)
            {
                TooltipDialog xd = new TooltipDialog(this, StringResource.unsaved_changes, StringResource.are_you_sure_you_want_to_leave_this_page);
                // Leaving goes to the address screen with clear-top rather than calling the base
                // back handling; Cancel only closes the dialog.
                xd.AddPositiveButton(this, StringResource.leave_page, () => { TransitionHelper.StartActivityClearSingleTop<MyAccountAddressActivity>(this, FooterViewType.None, TransitionAnimationType.None); });
                xd.AddNegativeButton(this, StringResource.cancel, () => { });
                xd.Show();
            }
            else
            {
                base.OnBackClicked();
            }
        }
        /// <summary>
        /// Sends every given preference in one create request. Description and Instruction are sent
        /// empty, and only Subtype, Type and Value come from each model.
        /// </summary>
        private async Task PostPreferences(List<DeliveryPreferenceModel> item)
        {
            var isInternetError = false;
            try
            {
                ShowLoadingDialog();

                List<DeliveryPreferencePostModel> Deliverylist = new List<DeliveryPreferencePostModel>();
                foreach (var deliveryPreference in item)
                {
                    Deliverylist.Add(new DeliveryPreferencePostModel
                    {
                        Description = "",
                        Instruction = "",
                        Subtype = deliveryPreference.Subtype,
                        Type = deliveryPreference.Type,
                        Value = deliveryPreference.Value
                    });
                }

                DeliveryPreferencePostTopModel deliveryPreferencePostModel = new DeliveryPreferencePostTopModel
                {
                    DeliveryPreferenceModel = Deliverylist
                };

                var result = await _accessibilityPreferenceService.CreateDeliveryPreferenceAsync(deliveryPreferencePostModel);
                if (result == null || !result.IsSuccess)
                {
                    saveFailed = true;
                    // Counts as an internet error only when the error message equals the
                    // please-check text, ignoring case. A null or blank message gives the generic
                    // error path.
                    isInternetError = !string.IsNullOrWhiteSpace(result?.ErrorMessage) && string.Equals(result.ErrorMessage, StringResource.something_went_wrong_please_check_, StringComparison.OrdinalIgnoreCase);

                    // The view reported and the text shown both follow isInternetError, so the
                    // analytics match the dialog the user sees.
                    _ = TealiumHelper.TrackView(Application, isInternetError ? TealiumViewType.DeliveryPreferencesServerErrorDialog : TealiumViewType.DeliveryPreferencesOtherErrorsDialog,
                                     TealiumViewType.GetPageErrorMessage(isInternetError ? StringResource.something_went_wrong_please_check_ : StringResource.something_went_wrong_,
                                                                         "Network/System Validation Error"));

                    TooltipDialog errorDialog = new TooltipDialog(this, StringResource.oops, isInternetError ? StringResource.something_went_wrong_please_check_ : StringResource.something_went_wrong_);
                    // Try Again reposts the same list. If that attempt fails too, saveFailed is
                    // set again and another error dialog opens.
                    errorDialog.AddPositiveButton(this, StringResource.try_again, async () =>
                    {
                        TealiumHelper.TrackEvent(Application, isInternetError ? TealiumViewType.DeliveryPreferencesServerErrorDialog.TryAgainEvent : TealiumViewType.DeliveryPreferencesOtherErrorsDialog.TryAgainEvent);
                        await PostPreferences(item);
                    });
                    errorDialog.AddNegativeButton(this, StringResource.cancel, () => { TealiumHelper.TrackEvent(Application, isInternetError ? TealiumViewType.DeliveryPreferencesServerErrorDialog.CancelEvent : TealiumViewType.DeliveryPreferencesOtherErrorsDialog.CancelEvent); });
                    errorDialog.Show();
                }
            }
            catch (UnauthorisedException)
            {
                LogUserOut(this);
            }
            finally
            {
                HideLoadingDialog();
            }
        }
        /// <summary>
        /// Deletes one saved preference by its server ID. On failure it shows the same error texts
        /// as PostPreferences but sends no analytics.
        /// </summary>
        private async Task DeletePreference(DeliveryPreferenceModel item)
        {
            try
            {
                ShowLoadingDialog();
                var result = await _accessibilityPreferenceService.DeleteDeliveryPreferenceAsync(item.ID);
                if (result == null || !result.IsSuccess)
                {
                    saveFailed = true;
                    TooltipDialog errorDialog = new TooltipDialog(this, StringResource.oops, string.Equals(result?.ErrorMessage, StringResource.something_went_wrong_please_check_, StringComparison.OrdinalIgnoreCase) ? StringResource.something_went_wrong_please_check_ : StringResource.something_went_wrong_);
                    // Retry deletes the same item again.
                    errorDialog.AddPositiveButton(this, StringResource.try_again, async () => { await DeletePreference(item); });
                    errorDialog.AddNegativeButton(this, StringResource.cancel, () => { });
                    errorDialog.Show();
                }
            }
            catch (UnauthorisedException)
            {
                LogUserOut(this);
            }
            finally
            {
                HideLoadingDialog();
            }
        }

        /// <summary>
        /// Main load started from OnCreate. It fills the adapter and also rebuilds the baseline
        /// list and both sets of knock/wait flags from the saved preferences.
        /// </summary>
        private async Task GetaccessibilityTypes()
        {
            try
            {
                ShowLoadingDialog();
                var result = await _accessibilityPreferenceService.GetDeliveryPreferencesAsync();
                _accessibilityTypesResponse = result.ResponseBody;
                accessibilityTypes = _accessibilityTypesResponse?.Where(x => x.Type == StringResource.accessibility_needs).ToList();
                if (result != null && result.IsSuccess)
                {
                    accessibilityPreferencesAdapter.UpdateTable(accessibilityTypes, recyclerview);
                }
                // This extra step repeats both requests only when the delivery preferences menu
                // option is off; otherwise it returns at once.
                await GetDeliveryPreferenceAsync();
                // Fetched again here so the baseline and flags come from one fresh response.
                var deliveryPreferences = await _accessibilityPreferenceService.GetDeliveryPreferenceAsync();
                if (deliveryPreferences != null && deliveryPreferences.IsSuccess)
                {
                    var preferenceList = deliveryPreferences.ResponseBody.DeliveryPreferenceModel.Where(x => x.Type == StringResource.accessibility_needs).ToList();
                    // Reset before rebuilding so that a reload does not keep entries or flags from
                    // an earlier response.
                    accessibilityPreferenceList = new List<DeliveryPreferenceModel>();
                    accessibilityPreferencesAdapter.isWaitPreferenceSet = false;
                    accessibilityPreferencesAdapter.isKnockPreferenceSet = false;
                    isKnockPreferenceSet = false;
                    isWaitPreferenceSet = false;
                    foreach (var pref in preferenceList)
                    {
                        accessibilityPreferenceList.Add(pref);
                        // For example, if the only saved entry is knock louder, both knock flags
                        // become true and both wait flags stay false.
                        if (DeliveryPreferenceHelper.IsKnockLouderPreference(pref.Subtype))
                        {
                            accessibilityPreferencesAdapter.isKnockPreferenceSet = true;
                            isKnockPreferenceSet = true;
                        }
                        if (DeliveryPreferenceHelper.IsWaitLongerPreference(pref.Subtype))
                        {
                            accessibilityPreferencesAdapter.isWaitPreferenceSet = true;
                            isWaitPreferenceSet = true;
                        }
                    }
                    accessibilityPreferencesAdapter.UpdatePreferenceTable(accessibilityPreferenceList, recyclerview);
                }
            }
            catch (UnauthorisedException)
            {
                LogUserOut(this);
            }
            finally
            {
                HideLoadingDialog();
            }
        }

        /// <summary>
        /// Builds the wanted state from the adapter's two switches. The new models carry no ID,
        /// because they are only compared by Value and posted.
        /// </summary>
        private async Task SaveDeliveryPreference()
        {
            saveFailed = false;
            List<DeliveryPreferenceModel> switchList = new List<DeliveryPreferenceModel>();
            if (accessibilityPreferencesAdapter.isKnockPreferenceSet)
            {
                switchList.Add(new DeliveryPreferenceModel
                {
                    Type = StringResource.accessibility_needs,
                    Subtype = StringResource.knock_louder,
                    Value = StringResource.knock_louder,
                });
            }
            if (accessibilityPreferencesAdapter.isWaitPreferenceSet)
            {
                switchList.Add(new DeliveryPreferenceModel
                {
                    Type = StringResource.accessibility_needs,
                    Subtype = StringResource.wait_longer,
                    Value = StringResource.wait_longer,
                });
            }

            // Compared by Value in both directions. For example, with a baseline of [knock_louder]
            // and only wait switched on, preferencesSet is [wait_longer] and preferencesNotSet is
            // [knock_louder], giving one post and one delete.
            var preferencesSet = switchList.Where(x => !accessibilityPreferenceList.Any(xs => xs.Value == x.Value)).ToList();
            var preferencesNotSet = accessibilityPreferenceList.Where(x => !switchList.Any(xs => xs.Value == x.Value)).ToList();

            // Posts run before deletes. The deletes are awaited one at a time, so each runs only
            // after the previous call returns.
            if (preferencesSet.Count > 0)
            {
                await PostPreferences(preferencesSet);
            }
            if (preferencesNotSet.Count > 0)
            {
                foreach (var item in preferencesNotSet)
                {
                    await DeletePreference(item);
                }
            }
            // The screen closes with Result.Ok only when something was posted or deleted and no
            // call failed. After a failure, or with no changes, Save leaves the
            // screen open.
            if (!saveFailed && (preferencesNotSet.Count > 0 || preferencesSet.Count > 0))
            {
                Intent intent = new Intent();
                // The extra's presence marks a saved result; it has no value of its own.
                intent.PutExtra(AccessibilityPreferenceSavedIntentKey, "");
                SetResult(Result.Ok, intent);
                Finish();
            }
        }
    }
}
