// Stand-in for the Tealium analytics SDK's utils namespace, which the app imports but calls nothing from.
namespace Tealium.Common.Utils
{
    public static class TealiumUtils
    {
    }
}
