/*
 * Lists platforms numbered from one, so zero matches no named member.
 */
namespace Library.SelveTor.Shared.Helper
{
	public enum Platform
	{
		Android = 1,
		iOS = 2
	}
}
