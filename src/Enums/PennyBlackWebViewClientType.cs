/*
 * Lists web view client kinds, with Undefined as the default zero value.
 */
namespace SelveTor.Droid.Enums
{
    public enum PennyBlackWebViewClientType
    {
       Undefined, 
       SelveTorShop,
       StampUpgrade
    }
}
