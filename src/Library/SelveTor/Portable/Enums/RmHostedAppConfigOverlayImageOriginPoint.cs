namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Corner an overlay image is placed from.
    /// </summary>
    public enum RmHostedAppConfigOverlayImageOriginPoint
    {
        BottomLeft,
        BottomRight,
        TopLeft,
        TopRight
    }
}
