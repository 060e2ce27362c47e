/*
 * Lists four alias name states, Loading, Editing, Complete and Error, with Loading as the default.
 */
namespace SelveTor.Droid.Enums
{
	public enum AliasNameState
	{
		Loading,
		Editing,
		Complete,
		Error
	}
}
