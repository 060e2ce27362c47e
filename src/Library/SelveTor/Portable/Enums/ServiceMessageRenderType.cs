namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// How a service message button is drawn.
    /// </summary>
    public enum ServiceMessageRenderType
    {
        BrandBlue,
        BrandBlueOutline,
        BrandBlueTransparentLink
    }
}
