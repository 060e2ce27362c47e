namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Licences shown in the app.
    /// </summary>
    public enum LicenceType
    {
        SightsAndSounds
    }
}
