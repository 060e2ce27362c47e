namespace Library.SelveTor.Portable.Enums
{
    /// <summary>
    /// Kinds of hosted image, each cached apart.
    /// </summary>
    public enum RmHostedAppImageType
    {
        Adverts,
        Homepage,
        OverlayImage,
        Promo
    }
}
