namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// HTTP status of a failed request; None when no response came.
    /// </summary>
    public enum HttpStatusCodeType
    {
        None
    }
}
