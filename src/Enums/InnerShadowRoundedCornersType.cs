/*
 * Lists corner rounding options; NoRounded shares None's value of zero, so the two always compare
 * equal.
 */
namespace SelveTor.Droid.Enums
{
    public enum InnerShadowRoundedCornersType
    {
        None,
        Top,
        Bottom,
        All,
        NoRounded = None
    }
}
