/*
 * Looks up an address in two steps. ButtonClick checks the postcode and runs CaptureAsync, which
 * loads the addresses at that postcode into the adapter and lets the user pick a row. Picking a
 * row reaches RowSelectedCapture, and then RetrieveAsync fetches the full address, keeps it in
 * retrieveModel and shows it in the same adapter. In populate mode, picking that full address runs
 * RowSelectedRetrieve, which returns it as JSON. The caller reads it back with
 * GetRetrieveModelFromResult. RemainingSearches is static, so every instance sees the same value.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.Interfaces;
using Library.SelveTor.Portable.Models.AddressFind;
using Library.SelveTor.Portable.Network.HttpClientRequest;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.Base;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.General;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.Interface;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.Activities
{
    /// <summary>
    /// Finds the addresses at a postcode and shows the one chosen in full. Opened to fill in an
    /// address (key_is_populate_address_tool), choosing the full address returns it to the caller
    /// (GetRetrieveModelFromResult); otherwise the address can be read and copied.
    /// </summary>
    [Activity(WindowSoftInputMode = SoftInput.AdjustPan | SoftInput.StateVisible)]
    public class FindPostcodeAddressActivity : BaseActivity, IAddressFind, IRecyclerViewButtonClick
    {
        public const string KeyIsPopulateAddressTool = "key_is_populate_address_tool";
        public const string KeyTitleVisible = "title_visible";
        public const string KeyToolbarTitle = "toolbar_title";
        public const string KeyPageTitle = "page_title";
        /// <summary>
        /// This key is private, so callers can read the returned address only through
        /// GetRetrieveModelFromResult.
        /// </summary>
        private const string KeyRetrieveModel = "key_retrieve_model";

        /// <summary>Searches allowed while the app runs; a warning shows from SearchesLeftForWarning on.</summary>
        public static int RemainingSearches = 10;
        public const int SearchesLeftForWarning = 3;

        private FindPostcodeAddressAdapter adapter;
        private bool isPopulateAddressTool;

        public override TealiumViewType ViewToTrackOnRender => TealiumViewType.FindAPostcodeOrAddress;

        /// <summary>The address a FindPostcodeAddressActivity returned, or null.</summary>
        public static AddressModel GetRetrieveModelFromResult(Intent data)
        {
            return JsonHelper.Deserialize<AddressModel>(data?.GetStringExtra(KeyRetrieveModel));
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_find_postcode_address);

            // Populate mode controls two things: whether the full-address row stays selectable,
            // and whether choosing it returns to the caller.
            isPopulateAddressTool = Intent.GetBooleanExtra(KeyIsPopulateAddressTool, false);
            // If the caller gives no toolbar title, the default find-a-postcode title is used.
            new CustomToolbar(this, Intent.GetStringExtra(KeyToolbarTitle) ?? StringResource.find_a_postcode_or_address);

            adapter = new FindPostcodeAddressAdapter(this, this, this, Intent.GetBooleanExtra(KeyTitleVisible, false), Intent.GetStringExtra(KeyPageTitle));
            // The adapter raises HideKeyboardHandler when it wants the keyboard closed.
            adapter.HideKeyboardHandler += (s, e) => KeyboardHelper.DismissKeyboard(this);
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.rv_find_postcode_address);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));
            recyclerView.SetAdapter(adapter);
        }

        /// <summary>The find button (or the keyboard's search key): payload[0] is the postcode.</summary>
        public void ButtonClick(int viewTypeId, params string[] payload)
        {
            KeyboardHelper.DismissKeyboard(this);
            // A null or empty payload gives a null postcode, which IsValidPostcode then judges.
            string postcode = payload?.Length > 0 ? payload[0] : null;
            // The search limit is checked before the postcode. So at zero, even an invalid
            // postcode shows the limit message, and no request is made.
            if (RemainingSearches == 0)
            {
                adapter.DisplaySearchLimit(false);
                return;
            }
            if (!Utilities.IsValidPostcode(postcode))
            {
                TooltipDialog.ShowOkDialog(this, null, StringResource.please_provide_a_valid_postcode_);
                return;
            }
            // Fire-and-forget: the button handler returns at once and the task updates the screen
            // when it finishes.
            _ = CaptureAsync(postcode);
        }

        private async Task CaptureAsync(string postcode)
        {
            ShowLoadingDialog();
            // A new service is built for each search, using the shared HttpClientHelper.Instance.
            var response = await new AddressFindService(HttpClientHelper.Instance, BaseHelper.CreateHttpHelperModel(this)).CaptureAsync(postcode);
            // The loading dialog is hidden before the response is looked at, so it closes on
            // success and failure alike.
            HideLoadingDialog();
            // Runs after every completed request, including failed ones.
            adapter.DisplaySearchLimit(true);
            if (!response.IsSuccess)
            {
                TooltipDialog.ShowOkDialog(this, StringResource.oops, response.ErrorMessage);
                return;
            }
            // A null body is replaced by a new AddressFindCaptureModel, so the update and the item
            // count below still get a model.
            var model = response.ResponseBody ?? new AddressFindCaptureModel();
            adapter.AllowSelection(true);
            adapter.UpdateModel(model);
            // With zero items the list is still updated, but the results text is hidden and the
            // "don't have that postcode" dialog shows.
            if (model.Items.Count > 0)
            {
                adapter.ShowResultsText();
            }
            else
            {
                adapter.HideResultText();
                TooltipDialog.ShowOkDialog(this, null, StringResource.sorry_we_dont_have_that_postcode_);
            }
        }

        public void RowSelectedCapture(string id)
        {
            _ = RetrieveAsync(id);
        }

        private async Task RetrieveAsync(string id)
        {
            ShowLoadingDialog();
            var response = await new AddressFindService(HttpClientHelper.Instance, BaseHelper.CreateHttpHelperModel(this)).RetrieveAsync(id);
            HideLoadingDialog();
            // A null body counts as a failure here, whereas CaptureAsync replaces it with an empty
            // model.
            if (!response.IsSuccess || response.ResponseBody == null)
            {
                TooltipDialog.ShowOkDialog(this, StringResource.oops, response.ErrorMessage);
                return;
            }
            // The address is kept because RowSelectedRetrieve returns this stored model, not
            // anything from its id argument.
            retrieveModel = response.ResponseBody;
            adapter.HideResultText();
            // The full-address row is selectable only in populate mode; otherwise it can only be
            // read.
            adapter.AllowSelection(isPopulateAddressTool);
            adapter.UpdateModel(retrieveModel);
        }

        private AddressModel retrieveModel;

        /// <summary>Choosing the full address returns it to the screen that asked for it.</summary>
        public void RowSelectedRetrieve(string id)
        {
            // Outside populate mode, or before any retrieve has succeeded, choosing a row does
            // nothing.
            if (!isPopulateAddressTool || retrieveModel == null)
            {
                return;
            }
            var data = new Intent();
            data.PutExtra(KeyRetrieveModel, JsonHelper.Serialize(retrieveModel));
            SetResult(Result.Ok, data);
            Finish();
        }
    }
}
