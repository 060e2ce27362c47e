namespace SelveTor.Droid.CustomWidgets
{
    /// <summary>
    /// Constants shared by the custom widgets; FontHelper refers to it by alias.
    /// </summary>
    public static class Consts
    {
    }
}
