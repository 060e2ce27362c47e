// Stand-in for the Tealium analytics SDK's enums namespace, which the app imports but calls nothing from.
namespace Tealium.Common.Enums
{
    public enum ConsentStatus
    {
        Unknown,
        Consented,
        NotConsented,
    }
}
