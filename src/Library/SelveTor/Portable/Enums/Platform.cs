namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// The platform sent to the server.
    /// </summary>
    public enum Platform
    {
        Android = 1
    }
}
