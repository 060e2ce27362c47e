/*
 * Exposes the Tealium view type that an implementer tracks when it renders.
 */
using Library.SelveTor.Portable.Tealium;

namespace Library.SelveTor.Shared.Interface
{
	public interface ITealiumViewTrackable
	{
		TealiumViewType ViewToTrackOnRender { get; }
	}
}
