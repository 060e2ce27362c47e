/*
 * Holds one shared set of app adverts. Init copies the supplied configuration and starts
 * background image downloads that fill each advert's ImageBytes when they finish. GetAdverts and
 * AdvertCount then read the stored list. Until Init runs, the empty list set by the constructor
 * makes both report nothing.
 */
using Library.SelveTor.Portable.Enums;
using Library.SelveTor.Portable.Models.WebService.AppConfig;
using Library.SelveTor.Portable.Utils.MonkeyCache;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace Library.SelveTor.Shared.Adverts
{
    public class AdvertCardManager
    {
        /// <summary>
        /// Created lazily by Instance on first read, so every caller shares the adverts passed to
        /// the latest Init.
        /// </summary>
        private static AdvertCardManager instance;

        private AppAdverts _appAdverts;

        public AdvertCardManager() {

            _appAdverts = new AppAdverts()
            {
                UseLocalImages = false,
                Adverts = new List<Advert>()
            };
        }


        public static AdvertCardManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AdvertCardManager();
                }
                return instance;
            }
        }

        public void Init(AppAdverts appAdverts, HttpClient httpClient)
        {
            // A null appAdverts leaves local images off and no adverts.
            _appAdverts = new AppAdverts
            {
                UseLocalImages = appAdverts?.UseLocalImages ?? false,
                Adverts = appAdverts?.Adverts?.ToList()
            };

            if (_appAdverts.Adverts is null) return;

            // Downloads are not awaited, so Init returns before any image arrives, and ImageBytes
            // stays unset until its task finishes with a non-null result.
            foreach (var advert in _appAdverts.Adverts)
            {
                if (!string.IsNullOrWhiteSpace(advert.ImageUrl) && advert.IsOnline)
                {
                    MonkeyCacheRmHostedAppConfig.GetImage(httpClient, advert.Id, advert.ImageUrl, RmHostedAppImageType.Adverts)
                        .ContinueWith(action => { if (action.Result != null) advert.ImageBytes = action.Result; });
                }
            }
        }

        public int AdvertCount => _appAdverts?.Adverts?.Count() ?? 0;

        public List<Advert> GetAdverts()
        {
            // Builds a new list sorted by Position on each call; a missing advert list gives an
            // empty list, not null.
            return _appAdverts?.Adverts?.OrderBy(x => x.Position)?.ToList() ?? new List<Advert>();
        }

    }

}
