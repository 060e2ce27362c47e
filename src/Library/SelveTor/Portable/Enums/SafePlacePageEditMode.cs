namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// How the safe place page was opened for editing.
    /// </summary>
    public enum SafePlacePageEditMode
    {
        Add,
        OptOut = 1,
        Update
    }
}
