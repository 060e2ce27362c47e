namespace Library.SelveTor.Portable.Models.WebService.AppConfig
{
    /// <summary>
    /// What an advert card opens.
    /// </summary>
    public enum AdvertType
    {
        Journey,
        WebView
    }
}
