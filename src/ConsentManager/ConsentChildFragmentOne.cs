/*
 * First consent page with three choices: accept all, accept only mandatory categories, or open the
 * detailed category page. Each choice goes through the parent fragment's IConsentManagerActions,
 * so this fragment must be hosted as a child of such a parent. The two saving choices then may
 * start a one-time location request.
 */
using Android.Widget;
using AndroidX.Fragment.App;
using Library.SelveTor.Shared.Helper;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.LocationServices;

namespace SelveTor.Droid.ConsentManager;

public class ConsentChildFragmentOne : ConsentChildFragmentBase
{
    private int LocationPermissionResultCode = 12;


    public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater,
        Android.Views.ViewGroup container,
        Android.OS.Bundle savedInstanceState){
        base.OnCreateView(inflater, container, savedInstanceState);

        var btnActionOne = FragmentView.FindViewById<ButtonPrimary>(Resource.Id.btn_action_one);
        if (btnActionOne != null){
            btnActionOne.Text = Page.ActionOneLabel;
            btnActionOne.Click += (o, e) => { ActionOneClick(); };
        }

        // This button is the btn_action_three view with ActionThreeLabel; its click saves
        // mandatory categories only.
        var btnActionTwo = FragmentView.FindViewById<ButtonPrimary>(Resource.Id.btn_action_three);
        if (btnActionTwo != null){
            btnActionTwo.Text = Page.ActionThreeLabel;
            btnActionTwo.Click += (o, e) => { ActionTwoClick(); };
        }

        var btnActionLink = FragmentView.FindViewById<TextviewPrimary>(Resource.Id.tv_action_two);
        btnActionLink?.SetTextLink(Page.ActionTwoLabel, ColorHelper.RedHexD40918, ColorHelper.WarmRedHexB70D12,
            LetMeChooseAction);

        return FragmentView;
    }

    public void ActionOneClick(){
        if (ParentFragment is IConsentManagerActions consentManagerActions){
            consentManagerActions.SaveConsentedToAll();
            CheckEpopLocation();
        }
    }

    void ActionTwoClick(){
        // Nothing else fills ConsentPreferences on this page, so only non-optional categories are
        // saved as consented.
        AddMandatoryPreferences();

        if (ParentFragment is IConsentManagerActions consentManagerActions){
            consentManagerActions.SaveConsented(ConsentPreferences);
            CheckEpopLocation();
        }
    }

    void LetMeChooseAction(){
        if (ParentFragment is IConsentManagerActions consentManagerActions){
            consentManagerActions.Select();
        }
    }


    /// <summary>
    /// Runs only while GetEpopLocationFirstLoad returns true, and calls SetEpopLocationFirstLoad
    /// before requesting location with request code 12.
    /// </summary>
    private void CheckEpopLocation(){
        if (PreferencesHelper.GetEpopLocationFirstLoad()){
            PreferencesHelper.SetEpopLocationFirstLoad();
            var locationManager = new LocationManagerHelper(Activity);
            locationManager.StartLocation(LocationPermissionResultCode);
        }
    }
}
