/*
 * Modal dialog that hosts the consent pages and saves the result. The model constructor builds the
 * first page, and OnViewCreated swaps it into fragment_container. The child pages call back
 * through IConsentManagerActions: Select swaps in the category page, and SaveConsentedToAll or
 * SaveConsented store category ids through TealiumConsentHelper and close the dialog.
 */
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.Interface;
using SelveTor.Droid.LocationServices;
using Page = Library.SelveTor.Portable.Models.WebService.Page;

namespace SelveTor.Droid.ConsentManager;

public class ConsentDialogContainerFragment : DialogFragment, IConsentManagerActions, ILocationManager
{
    private ConsentManagerModel _model;
    private Android.App.Application _application;
    private Fragment _fragment;
    private LocationManagerHelper _locationManagerHelper;

    public ConsentDialogContainerFragment(){
    }


    public ConsentDialogContainerFragment(ConsentManagerModel model, Android.App.Application application){
        _model = model;
        _application = application;
        SetStartFragment(new ConsentChildFragmentOne(), _model?.FirstPage);
    }

    public override void OnCreate(Bundle savedInstanceState){
        base.OnCreate(savedInstanceState);
        // Together with SetCanceledOnTouchOutside, back press and outside taps cannot close the
        // dialog, so a child page's action has to close it.
        Cancelable = false;
    }


    public override void OnResume(){
        base.OnResume();
        // Width is the device width from DeviceHelper minus 60; -2 is WRAP_CONTENT, so the height
        // follows the content.
        Dialog?.Window?.SetLayout(DeviceHelper.GetWidth(Activity) - 60, -2);
        Dialog?.Window?.SetGravity(GravityFlags.Center);
    }


    public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container,
        Bundle savedInstanceState){
        Dialog?.SetCanceledOnTouchOutside(false);
        return inflater.Inflate(Resource.Layout.consent_manager_container_view, container, false);
    }

    public override void OnViewCreated(Android.Views.View view, Bundle savedInstanceState){
        FragmentTransaction transaction = ChildFragmentManager.BeginTransaction();
        // _fragment is set only by the model constructor; a dialog the system recreates has no
        // model, so it closes and the activity asks again while consent is missing.
        if (_fragment == null)
        {
            Dismiss();
            return;
        }
        transaction?.Replace(Resource.Id.fragment_container, _fragment);
        transaction?.Commit();
    }

    void SetStartFragment(Fragment fragment, Page modelPage){
        _fragment = fragment;
        Bundle bundle = new Bundle();

        bundle.PutString(ConsentChildFragmentBase.PageKey, JsonHelper.Serialize(modelPage));

        fragment.Arguments = bundle;
    }

    /// <summary>
    /// Only replaces the stored start fragment, so it takes effect only if called before
    /// OnViewCreated commits _fragment.
    /// </summary>
    public void ConfigureConsentCategories(){
        SetStartFragment(new ConsentChildFragmentTwo(), _model.SecondPage);
    }

    public void SaveConsentedToAll(){
        // Consent to all uses every category id of the second page with the flag true.
        TealiumConsentHelper.SaveUserConsentCategories(_application,
            _model.SecondPage.Categories.Select(x => x.ConsentManagerCategoryId).ToList(), true);

        Dismiss();
    }

    public void Select(){
        FragmentTransaction transaction = ChildFragmentManager.BeginTransaction();
        // No default-value argument is set, so the category page starts with a null default.
        var fragment = new ConsentChildFragmentTwo
        {
            Arguments = new Bundle()
        };

        fragment.Arguments.PutString(ConsentChildFragmentBase.PageKey, JsonHelper.Serialize(_model.SecondPage));

        transaction.Replace(Resource.Id.fragment_container, fragment);
        transaction.Commit();
    }

    public void SaveConsented(Dictionary<int, bool> consentPreference){
        // Only ids with a true value are saved, with the flag false; a null map saves nothing but
        // still closes the dialog.
        var categories = consentPreference?.Where(x => x.Value).Select(x => x.Key).ToList();
        if (categories != null)
            TealiumConsentHelper.SaveUserConsentCategories(_application, categories, false);

        Dismiss();
    }


    void ILocationManager.LocationUpdated(Android.Locations.Location location){
        // Stops the helper after the first fix when one is set.
        _locationManagerHelper?.StopLocation();
    }

    void ILocationManager.LocationStarted(){
    }

    void ILocationManager.LocationDenied(Intent resolveIntent, string title, string message){
    }
}
