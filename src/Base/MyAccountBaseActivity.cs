/*
 * Base for account screens. Subclasses supply a layout id and a page title, and OnCreate inflates
 * the layout and styles the title into text_view_title as a bold heading. Subclasses also get a
 * leave-without-saving confirmation, a mapping from API call status to the loading dialog, and a
 * way to rebuild a refresh-token model from new access tokens plus stored key-chain values before
 * handing it to BaseTokenRefreshed.
 */
using System;
using Android.OS;
using Library.SelveTor.Portable.Models.Login;
using Library.SelveTor.Portable.Models.MyAccount;
using Library.SelveTor.Portable.Network.HelperNetwork;
using Library.SelveTor.Portable.SharedResources;
using Library.SelveTor.Portable.Tealium;
using Library.SelveTor.Shared.Encryption;
using SelveTor.Droid.ConnectionManager;
using SelveTor.Droid.CustomWidgets;
using SelveTor.Droid.Dialogs;
using SelveTor.Droid.Enums;
using SelveTor.Droid.HelperGeneral;
using SelveTor.Droid.HelperUI;
using Library.SelveTor.Shared.Helper;
using Library.SelveTor.Shared.Tealium;

namespace SelveTor.Droid.Base
{
    [Android.App.Activity]
    public abstract class MyAccountBaseActivity : BaseActivity
    {
        protected abstract string PageTitle { get; }
        protected abstract int ContentViewId { get; }


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout must be set before the FindViewById on the next line, or the title view
            // is not found.
            SetContentView(ContentViewId);

            FontHelper.SetStyle(this, FindViewById<TextviewPrimary>(Resource.Id.text_view_title), PageTitle,
                Library.SelveTor.Portable.Enums.FontSizeType.Heading4Normal,
                Library.SelveTor.Portable.Enums.FontFaceType.Bold,
                ColorHelper.BlackHex000000, null, false, string.Empty);

        }
        protected void ShowLeaveDialog()
        {
            var dialog = new TooltipDialog(this, StringResource.leave_without_saving, StringResource.if_you_leave_your_);
            // The call to base.OnBackClicked goes straight to the parent implementation, so an
            // override of OnBackClicked in a subclass is not run again when the user chooses to
            // leave.
            dialog.AddPositiveButton(this, StringResource.leave, () => { base.OnBackClicked(); });
            // Continue editing runs an empty action.
            dialog.AddNegativeButton(this, StringResource.continue_editing, () => { });
            dialog.Show();
        }

        public void UpdateLoadingDialogStatus(ApiCallStatus apiCallStatus)
        {
            // Every status other than Start hides the dialog, so an error status behaves the same
            // as Complete.
            switch (apiCallStatus)
            {
                case ApiCallStatus.Start:
                    ShowLoadingDialog();
                    break;
                case ApiCallStatus.Complete:
                    HideLoadingDialog();
                    break;
                default:
                    HideLoadingDialog();
                    break;
            }
        }

        protected void UpdateAccessTokens(AccessTokenResultModel accessTokens)
        {
            // The model is created before the null check, so it is never null. The check below
            // therefore always passes, and a null accessTokens still sends an empty model to
            // BaseTokenRefreshed.
            RefreshTokenResultModel model = new RefreshTokenResultModel();
            KeyChainHelper _keyHelper = new KeyChainHelper();

            if (accessTokens != null)
            {
                model.AccessToken = accessTokens.AccessToken;
                model.TokenType = accessTokens.TokenType;
                // Only the token and its type come from the new tokens. The guid, the expiry value
                // and the first name are read from the key chain, each from the Key of its stored
                // entry.
                model.Guid = _keyHelper.GetKeyChainValue("guid").Key;
                model.ExpiresIn = _keyHelper.GetKeyChainValue("access_token_date_time").Key;
                model.FirstName = _keyHelper.GetKeyChainValue("UserFirstName").Key;
            }

            if (model != null)
            {
                BaseTokenRefreshed(model);
            }
        }
    }
}
