// Stand-in for MAUI's Microsoft.Maui.Platform namespace, which the app imports but calls nothing from.
namespace Microsoft.Maui.Platform
{
    public static class ContextExtensions
    {
    }
}
