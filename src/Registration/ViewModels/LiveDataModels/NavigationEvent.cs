/*
 * Lists three navigation events, Forward, Back and LogOut, with Forward as the default zero.
 */
namespace SelveTor.Droid.Registration.ViewModels.LiveDataModels
{
	public enum NavigationEvent
	{
		Forward,
		Back,
		LogOut
	}
}
