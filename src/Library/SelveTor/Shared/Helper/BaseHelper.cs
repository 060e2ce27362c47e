/*
 * Builds the HttpHelperModel used for HTTP calls. It passes in a new KeyChainHelper, the stored
 * keep-me-logged-in preference, and whether the current user is signed in rather than anonymous.
 */
using Android.Content;
using Android.App;
using Library.SelveTor.Shared.Encryption;
using Library.SelveTor.Portable.Models.HttpHelper;

namespace Library.SelveTor.Shared.Helper
{
	public static class BaseHelper
	{
		public static HttpHelperModel CreateHttpHelperModel(Context context = null, string xIbmClientIdKey = null, string xIbmClientSecretKey = null, bool ProtectedJourney = false)
		{
			// Callers outside an activity may omit context, and the application context is used
			// instead.
			context = context ?? Application.Context;

			var keyChainHelper = new KeyChainHelper();
			bool KeepMeLoggedIn = PreferencesHelper.GetKeepMeLoggedIn(context);
			// The third argument is the negation of IsAnonymousUser, so it is true for a signed-in
			// user.
			return LoginTokenHelper.CreateHttpHelperModel(keyChainHelper, KeepMeLoggedIn, !LoginTokenHelper.IsAnonymousUser, xIbmClientIdKey: xIbmClientIdKey, xIbmClientSecretKey: xIbmClientSecretKey, ProtectedJourney: ProtectedJourney);
		}
	}
}
