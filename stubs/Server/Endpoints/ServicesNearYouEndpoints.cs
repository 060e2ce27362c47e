// Stand-in back end for services near you: the locations nearest a postcode (data.json's postcodes, then the
// address book) or a point, of one type, open or collecting at the times asked (by the server's clock), within
// radiusMiles, nearest first, as many as the offset asks. State lives under data.json's "servicesNearYou" key.
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SelveTor.StandInServer.Endpoints
{
    public sealed class ServicesNearYouEndpoints : IEndpoints
    {
        private const int DefaultOffset = 10, MaxOffset = 50;

        /// <summary>The type codes of each location type the app asks for; All matches any.</summary>
        private static readonly Dictionary<string, string[]> TypeCodes = new(StringComparer.OrdinalIgnoreCase)
        {
            ["DeliveryOffice"] = new[] { "DO" },
            ["ParcelShop"] = new[] { "CP" },
            ["Postbox"] = new[] { "PB", "PBP" },
            ["PriorityPostbox"] = new[] { "PBP" },
            ["ParcelForce"] = new[] { "PFWD" },
            ["ParcelPostboxOrLocker"] = new[] { "PL" },
            ["OnlyPostOffices"] = new[] { "PO" },
            ["StampSpecificPostOffice"] = new[] { "PO" },
        };

        private ServerState state;

        private JsonObject Data => state.Data["servicesNearYou"].AsObject();

        public void Map(WebApplication app, ServerState state)
        {
            this.state = state;
            app.MapGet("/offices/v1/search", (HttpContext ctx) =>
            {
                lock (state.Lock)
                {
                    return Search(ctx.Request.Query);
                }
            });
        }

        private IResult Search(IQueryCollection query)
        {
            string postcode = query["postcode"].ToString().Trim();
            double lat, lng;
            if (postcode.Length > 0)
            {
                var point = Postcode(postcode);
                if (point == null)
                {
                    return Error(404, "E0404", "Sorry we don't have that postcode.");
                }
                (lat, lng) = point.Value;
            }
            else if (!double.TryParse(query["latitude"], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
                || !double.TryParse(query["longitude"], NumberStyles.Float, CultureInfo.InvariantCulture, out lng))
            {
                return Error(400, "E0400", "A postcode or a location is required");
            }
            string type = query["type"].ToString();
            var codes = TypeCodes.GetValueOrDefault(type);
            var filters = query["filters"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            int offset = int.TryParse(query["offset"], out var n) ? Math.Clamp(n, 1, MaxOffset) : DefaultOffset;
            double radius = Data["radiusMiles"].GetValue<double>();
            var now = DateTime.Now;
            var found = Data["offices"].AsArray()
                .Where(o => codes == null || codes.Contains(o["Type"].GetValue<string>()))
                .Where(o => !string.Equals(type, "StampSpecificPostOffice", StringComparison.OrdinalIgnoreCase) || o["SpecialStamps"]?.GetValue<bool>() == true)
                .Where(o => filters.All(f => Matches(o, f, now)))
                .Select(o => (Office: o, Miles: Miles(lat, lng, o["LocationDetails"]["Latitude"].GetValue<double>(), o["LocationDetails"]["Longitude"].GetValue<double>())))
                .Where(x => x.Miles <= radius)
                .OrderBy(x => x.Miles)
                .Take(offset)
                .Select(x =>
                {
                    var office = x.Office.DeepClone().AsObject();
                    office.Remove("SpecialStamps");
                    office["LocationDetails"]["Distance"] = Math.Round(x.Miles, 2);
                    return (JsonNode)office;
                });
            var answer = new JsonObject
            {
                ["OfficeLocations"] = new JsonArray(found.ToArray()),
                ["CallerLocation"] = new JsonObject { ["Latitude"] = lat, ["Longitude"] = lng }
            };
            if (postcode.Length > 0)
            {
                answer["SearchType"] = "Postcode";
            }
            return Results.Json(answer);
        }

        /// <summary>A postcode of the seed, else of the address book; spaces and case don't matter.</summary>
        private (double, double)? Postcode(string postcode)
        {
            string Key(string p) => p.Replace(" ", string.Empty).ToUpperInvariant();
            var seeded = Data["postcodes"].AsObject().FirstOrDefault(p => Key(p.Key) == Key(postcode)).Value;
            if (seeded != null)
            {
                return (seeded[0].GetValue<double>(), seeded[1].GetValue<double>());
            }
            var address = state.Data["accounts"]?["addressBook"]?.AsArray().FirstOrDefault(a => Key(a["PostCode"]?.GetValue<string>() ?? string.Empty) == Key(postcode));
            return address?["Latitude"] == null ? null : (address["Latitude"].GetValue<double>(), address["Longitude"].GetValue<double>());
        }

        /// <summary>
        /// Opening filters read the opening hours (open now, opening before 9am or closing after 6pm
        /// on some day, open on Saturdays or Sundays); collection filters read the collection times
        /// (a collection still to come today, within the next hour, today at 5pm or later, on
        /// Saturdays or Sundays). A location without those times matches none of them.
        /// </summary>
        private static bool Matches(JsonNode office, string filter, DateTime now)
        {
            var hours = office["OpeningHours"]?.AsArray().Select(h => (Day: h["Day"].GetValue<string>(), From: Time(h["From"]), To: Time(h["To"]))).ToList() ?? new();
            var collections = office["CollectionTimes"]?.AsArray().Select(c => (Day: c["Day"].GetValue<string>(), Time: Time(c["Time"]))).ToList() ?? new();
            bool Today(string day) => string.Equals(day, now.DayOfWeek.ToString(), StringComparison.OrdinalIgnoreCase);
            bool On(string day, string name) => string.Equals(day, name, StringComparison.OrdinalIgnoreCase);
            var collectionToday = collections.Where(c => Today(c.Day)).Select(c => (TimeSpan?)c.Time).FirstOrDefault();
            return filter switch
            {
                "isOpenNow" => hours.Any(h => Today(h.Day) && h.From <= now.TimeOfDay && now.TimeOfDay < h.To),
                "isBefore9Am" => hours.Any(h => h.From < TimeSpan.FromHours(9)),
                "isAfter6pm" => hours.Any(h => h.To > TimeSpan.FromHours(18)),
                "isSaturdays" => hours.Any(h => On(h.Day, "Saturday")),
                "isSundays" => hours.Any(h => On(h.Day, "Sunday")),
                "isStillCollectingToday" => collectionToday > now.TimeOfDay,
                "isCollectingWithing60Minutes" => collectionToday > now.TimeOfDay && collectionToday <= now.TimeOfDay.Add(TimeSpan.FromMinutes(60)),
                "isCollectingTodayAfter5pm" => collectionToday >= TimeSpan.FromHours(17),
                "isCollectingOnSaturdays" => collections.Any(c => On(c.Day, "Saturday")),
                "isCollectingOnSundays" => collections.Any(c => On(c.Day, "Sunday")),
                _ => true
            };
        }

        private static TimeSpan Time(JsonNode value) => TimeSpan.ParseExact(value.GetValue<string>(), @"hh\:mm", CultureInfo.InvariantCulture);

        private static double Miles(double lat1, double lng1, double lat2, double lng2)
        {
            double Rad(double x) => x * Math.PI / 180;
            double a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lng2 - lng1) / 2), 2);
            return 3958.8 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        private static IResult Error(int status, string code, string message) =>
            Results.Json(new JsonObject { ["ErrorCode"] = code, ["Message"] = message }, statusCode: status);
    }
}
