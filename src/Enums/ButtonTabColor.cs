/*
 * Lists two button tab colours, with Grey as zero and so the default.
 */
namespace SelveTor.Droid.Enums
{
    public enum ButtonTabColor
    {
        Grey,
        Red
    }
}
