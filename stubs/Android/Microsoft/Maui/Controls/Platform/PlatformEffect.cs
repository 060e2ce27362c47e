// Stand-in for MAUI's Microsoft.Maui.Controls.Platform namespace, which the app imports but calls nothing from.
namespace Microsoft.Maui.Controls.Platform
{
    public abstract class PlatformEffect
    {
    }
}
