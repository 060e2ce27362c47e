/*
 * Keeps a shared list of promotions loaded by Init and starts a background download for each
 * promotion that has an image URL. Each download writes its promotion's ImageBytes when it
 * finishes. Init does not wait for these downloads, so ImageBytes can still be unset when
 * promotions are read right after it. Readers get new lists, either ordered by PositionIndex or
 * filtered by set id.
 */
using System.Linq;
using System.Collections.Generic;
using Library.SelveTor.Portable.Models.WebService;
using Library.SelveTor.Portable.Utils;
using Library.SelveTor.Portable.Utils.MonkeyCache;
using System.Net.Http;
using Library.SelveTor.Portable.Enums;

namespace Library.SelveTor.Shared.Promotions
{
    public class PromotionCardManager
    {
        private AppPromotions _appPromotions;

        private static PromotionCardManager instance;

        /// <summary>
        /// Gives 0 when Init received null or a response with no promotion list.
        /// </summary>
        public int promotionCount => _appPromotions?.Promotions?.Count() ?? 0;

        public PromotionCardManager()
        {
            // Starting with an empty list lets reads made before Init return empty results.
            _appPromotions = new AppPromotions { Promotions = new List<Promotion>() };
        }

        public static PromotionCardManager Instance => instance ??= new();


        public void Init(AppPromotions appPromotions, HttpClient httpClient)
        {
            // ToList builds a new list, so later changes to the caller's list are not seen, but
            // the Promotion objects are the same instances. Null input leaves Promotions null.
            _appPromotions = new AppPromotions
            {
                Promotions = appPromotions?.Promotions?.ToList()
            };

            if (_appPromotions.Promotions != null)
            {
                foreach (Promotion promotion in _appPromotions.Promotions)
                {
                    if (!string.IsNullOrWhiteSpace(promotion.ImageUrl))
                    {
                        // The continuation mutates the stored Promotion, so a null result keeps
                        // any ImageBytes already present.
                        MonkeyCacheRmHostedAppConfig.GetImage(httpClient, promotion.PromotionId, promotion.ImageUrl, RmHostedAppImageType.Promo).ContinueWith(action =>
                        {
                            if (action.Result != null)
                            {
                                promotion.ImageBytes = action.Result;
                            }
                        });
                    }
                }
            }
        }

        public List<Promotion> GetPromotions()
        {
            // A new ordered list is built on each call, so callers may change it freely. A null
            // list gives an empty list.
            return _appPromotions?.Promotions?.OrderBy(x => x.PositionIndex).ToList() ?? new List<Promotion>();
        }

        public List<Promotion> GetPromotionsBySetID(int id)
        {
            // Unlike GetPromotions, this returns null rather than an empty list when no promotion
            // list is loaded.
            return _appPromotions?.Promotions?.Where(x => x.PromotionSetId == id).ToList();
        }

    }
}
