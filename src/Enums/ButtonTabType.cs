/*
 * Lists three tab positions, Single, Left and Right, with Single as the default.
 */
namespace SelveTor.Droid.Enums
{
    public enum ButtonTabType
    {
        Single,
        Left,
        Right
    }
}
