using Library.SelveTor.Portable.Models.WebService;

namespace Library.SelveTor.Shared.GreenCredentials
{
    /// <summary>
    /// Whether the sustainability (low carbon) banner and menu row show, from the app config.
    /// Off until a config arrives.
    /// </summary>
    public class GreenCredentialsManager
    {
        private static GreenCredentialsManager instance;

        public static GreenCredentialsManager Instance => instance ??= new GreenCredentialsManager();

        public bool ShowTrackAnItemBanner { get; private set; }

        /// <summary>
        /// A null settings object keeps the current value.
        /// </summary>
        public void Init(GreenCredentialsSettings settings)
        {
            if (settings != null)
            {
                ShowTrackAnItemBanner = settings.ShowTrackAnItemBanner;
            }
        }
    }
}
