/*
 * Lists three popup versions, LoggedIn, Anon and AnonComplete, with LoggedIn as the default zero
 * value.
 */
namespace SelveTor.Droid.ArImages.ViewModels
{
	public enum VideoCompletePopupVersion
	{
		LoggedIn,
		Anon,
		AnonComplete
	}
}
