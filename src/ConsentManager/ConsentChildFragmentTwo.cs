/*
 * Detailed consent page listing the categories in a RecyclerView with a toggle each. Toggles
 * record into ConsentPreferences by category id. The save button adds the mandatory categories and
 * refuses to save until every category has a recorded choice, showing the info message instead. A
 * valid save goes to the parent's SaveConsented and may start the one-time location request.
 */
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.LocationServices;
using SelveTor.Droid.RecycleView.Adapter;

namespace SelveTor.Droid.ConsentManager;

public class ConsentChildFragmentTwo : ConsentChildFragmentBase
{
    private ConsentManagerCategoryAdapter _categoriesAdapter;
    private int LocationPermissionResultCode = 12;
    public static string DefaultCategoryValue = "default_category_value";
    /// <summary>
    /// Optional initial toggle state passed to the adapter; stays null when the argument is missing
    /// or empty.
    /// </summary>
    private bool? _defaultCategoryValue;

    public override void OnCreate(Bundle savedInstanceState){
        base.OnCreate(savedInstanceState);

        if (Arguments != null){
            var defVal = Arguments.GetString(DefaultCategoryValue);
            if (!string.IsNullOrEmpty(defVal)){
                _defaultCategoryValue = JsonHelper.Deserialize<bool>(defVal);
            }
        }
    }


    public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater,
        Android.Views.ViewGroup container,
        Android.OS.Bundle savedInstanceState){
        base.OnCreateView(inflater, container, savedInstanceState);
        var recyclerViewCategories =
            FragmentView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.recyclerview);
        recyclerViewCategories.NestedScrollingEnabled = false;

        _categoriesAdapter = new ConsentManagerCategoryAdapter(container.Context, Page.Categories, _defaultCategoryValue,
            OnCategorySelected);
        LinearLayoutManager linearLayoutManager = new LinearLayoutManager(container.Context);
        recyclerViewCategories.SetLayoutManager(linearLayoutManager);
        recyclerViewCategories.SetAdapter(_categoriesAdapter);

        var btnActionOne = FragmentView.FindViewById<ButtonPrimary>(Resource.Id.btn_action_one);
        if (btnActionOne != null){
            btnActionOne.Visibility = Android.Views.ViewStates.Gone;
        }

        var btnActionTwo = FragmentView.FindViewById<ButtonPrimary>(Resource.Id.btn_action_three);
        if (btnActionTwo != null){
            btnActionTwo.Text = Page.ActionTwoLabel;
            // The visible save button reuses btn_action_three but shows ActionTwoLabel here.
            btnActionTwo.Click += (o, e) => { ActionTwoClick(); };
        }

        var tvActionTwo = FragmentView.FindViewById<TextviewPrimary>(Resource.Id.tv_action_two);
        if (tvActionTwo != null){
            tvActionTwo.Visibility = Android.Views.ViewStates.Gone;
        }


        // With no consent categories stored yet, the adapter switches all categories on.
        if (TealiumConsentHelper.GetUserConsentCategoryIds(Activity?.Application)
                .Length == 0){
            SetCategoriesTrue();
        }

        return FragmentView;
    }


    void SetCategoriesTrue(){
        _categoriesAdapter.SetCategoriesTrue();
        if (_info_tv != null){
            _info_tv.Visibility = Android.Views.ViewStates.Gone;
        }
    }

    public void ActionTwoClick(){
        AddMandatoryPreferences();

        // Every category needs an entry. With 4 categories, 2 of them mandatory, and one optional
        // toggle touched, the count is 3, so the message shows and nothing is saved.
        if (ConsentPreferences.Count() < Page.Categories.Count()){
            var info = StringResource.please_select_your_cookie_preferences;
            DisplayInfoMessage(info);
            _info_tv.Visibility = Android.Views.ViewStates.Visible;
            return;
        }

        if (ParentFragment is IConsentManagerActions consentManagerActions){
            consentManagerActions.SaveConsented(ConsentPreferences);
            CheckEpopLocation();
        }
    }

    private void OnCategorySelected(int position, bool isConsented){
        // Clears any earlier warning once the user touches a toggle.
        DisplayInfoMessage(string.Empty);

        if (_info_tv != null){
            _info_tv.Visibility = Android.Views.ViewStates.Gone;
        }

        // Position indexes Page.Categories, the same list given to the adapter; a later toggle
        // overwrites the earlier value for that id.
        var consentManagerCategoryId = Page.Categories.ElementAt(position).ConsentManagerCategoryId;
        ConsentPreferences[consentManagerCategoryId] = isConsented;
    }

    private void CheckEpopLocation(){
        if (PreferencesHelper.GetEpopLocationFirstLoad()){
            PreferencesHelper.SetEpopLocationFirstLoad();
            var locationManager = new LocationManagerHelper(Activity);
            locationManager.StartLocation(LocationPermissionResultCode);
        }
    }
}
