// Stand-in back end for redelivery: dates and Post Offices for a booking from a card, the booking
// itself (stored, with a case reference), and changing an item's delivery in flight (whether it can
// change, its options by day, submitting one, the neighbour postcode check, offices near the item)
// plus the find-address-by-postcode lookup. Seed under data.json's "redelivery" key; mail pieces are
// read from "mailPieces", offices and coordinates also from "servicesNearYou" and "accounts".
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SelveTor.StandInServer.Endpoints
{
    public sealed class RedeliveryEndpoints : IEndpoints
    {
        private ServerState state;

        private JsonObject Data => state.Data["redelivery"].AsObject();

        public void Map(WebApplication app, ServerState state)
        {
            this.state = state;
            app.MapGet("/redelivery/v1/dates", (HttpContext ctx, string postcode, string cardDate) => Locked(ctx, () => Dates(postcode, cardDate)));
            app.MapGet("/redelivery/v1/offices", (HttpContext ctx, string postcode, bool deliveryOffices, bool postOffices) => Locked(ctx, () => Offices(postcode, deliveryOffices, postOffices)));
            app.MapPost("/redelivery/v1/bookings", (HttpContext ctx, JsonObject body) => Locked(ctx, () => Book(ctx, body)));
            app.MapGet("/redelivery/v1/inflight/mailpieces/{id}/availability", (HttpContext ctx, string id) => Locked(ctx, () => Availability(id.ToUpperInvariant())));
            app.MapGet("/redelivery/v1/inflight/mailpieces/{id}/options", (HttpContext ctx, string id, string postcode) => Locked(ctx, () => Options(id.ToUpperInvariant(), postcode)));
            app.MapPost("/redelivery/v1/inflight/mailpieces/{id}/options", (HttpContext ctx, string id, JsonObject body) => Locked(ctx, () => Submit(ctx, id.ToUpperInvariant(), body)));
            app.MapGet("/redelivery/v1/inflight/mailpieces/{id}/offices", (HttpContext ctx, string id, string postcode, bool deliveryOffices, bool postOffices) =>
                Locked(ctx, () => Check(id.ToUpperInvariant(), postcode, out var item) ?? Offices(postcode, deliveryOffices, postOffices)));
            app.MapGet("/redelivery/v1/inflight/neighbour", (HttpContext ctx, string postcode, string neighbourPostcode) => Locked(ctx, () => Neighbour(postcode, neighbourPostcode)));
            app.MapGet("/addressfind/v1/capture", (string postcode) => Locked(null, () => Capture(postcode)));
            app.MapGet("/addressfind/v1/retrieve", (string id) => Locked(null, () => Retrieve(id)));
        }

        /// <summary>Answers under the lock; a caller (ctx given) must be signed in or hold a guest token.</summary>
        private IResult Locked(HttpContext ctx, Func<IResult> answer)
        {
            lock (state.Lock)
            {
                if (ctx != null && Account(ctx) == null && GuestDevice(ctx) == null)
                {
                    return Error(401, "401", "Unauthorised");
                }
                return answer();
            }
        }

        private static IResult Error(int status, string code, string message, string title = null) =>
            Results.Json(new JsonObject { ["ErrorCode"] = code, ["Title"] = title, ["Message"] = message }, statusCode: status);

        private IResult Error(string name, int status = 400)
        {
            var error = Data["errors"][name];
            return Error(status, Text(error, "ErrorCode"), Text(error, "Message"), Text(error, "Title"));
        }

        private static string Text(JsonNode node, string name) => node?[name]?.GetValue<string>() ?? string.Empty;

        private static string Bearer(HttpContext ctx)
        {
            var header = ctx.Request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null;
        }

        private static bool Valid(JsonNode entry) =>
            entry != null && DateTime.Parse(Text(entry, "Expires"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime() > DateTime.UtcNow;

        private string Account(HttpContext ctx)
        {
            var token = Bearer(ctx);
            var entry = token == null ? null : state.Data["tokens"]?[token];
            return Valid(entry) ? Text(entry, "Email") : null;
        }

        private string GuestDevice(HttpContext ctx)
        {
            var token = Bearer(ctx);
            var entry = token == null ? null : state.Data["tracking"]?["guestTokens"]?[token];
            return Valid(entry) ? Text(entry, "Device") : null;
        }

        private JsonObject Store(string name)
        {
            if (Data[name] is not JsonObject store)
            {
                Data[name] = store = new JsonObject();
            }
            return store;
        }

        private static string Squash(string postcode) => Regex.Replace(postcode ?? string.Empty, "\\s", string.Empty).ToUpperInvariant();

        /// <summary>"M1 1AE" gives the postcode area the app names to the user, the outward code "M1".</summary>
        private static string Outward(string postcode)
        {
            string p = Squash(postcode);
            return p.Length > 3 ? p[..^3] : p;
        }

        private static bool IsPostcode(string postcode) =>
            Regex.IsMatch(Squash(postcode), "^[A-Z]{1,2}[0-9][0-9A-Z]?[0-9][A-Z]{2}$");

        /// <summary>The coordinates of a postcode: this seed's, then services near you's, then the address book's.</summary>
        private (double Lat, double Lng)? Position(string postcode)
        {
            foreach (var table in new[] { Data["postcodes"], state.Data["servicesNearYou"]?["postcodes"] })
            {
                var seeded = table?.AsObject().FirstOrDefault(p => Squash(p.Key) == Squash(postcode)).Value;
                if (seeded != null)
                {
                    return (seeded[0].GetValue<double>(), seeded[1].GetValue<double>());
                }
            }
            var address = state.Data["accounts"]?["addressBook"]?.AsArray().FirstOrDefault(a => Squash(Text(a, "PostCode")) == Squash(postcode) && a["Latitude"] != null);
            return address == null ? null : (address["Latitude"].GetValue<double>(), address["Longitude"].GetValue<double>());
        }

        private static double Miles((double Lat, double Lng) a, double lat, double lng)
        {
            double Rad(double x) => x * Math.PI / 180;
            double h = Math.Pow(Math.Sin(Rad(lat - a.Lat) / 2), 2) + Math.Cos(Rad(a.Lat)) * Math.Cos(Rad(lat)) * Math.Pow(Math.Sin(Rad(lng - a.Lng) / 2), 2);
            return 3958.8 * 2 * Math.Atan2(Math.Sqrt(h), Math.Sqrt(1 - h));
        }

        /// <summary>Working days (not Sundays or holidays) after a day, as many as asked.</summary>
        private List<DateTime> WorkingDaysAfter(DateTime day, int count)
        {
            var holidays = Data["holidays"].AsArray().Select(x => x.GetValue<string>()).ToHashSet();
            var days = new List<DateTime>();
            while (days.Count < count)
            {
                day = day.AddDays(1);
                if (day.DayOfWeek != DayOfWeek.Sunday && !holidays.Contains(day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)))
                {
                    days.Add(day);
                }
            }
            return days;
        }

        /// <summary>
        /// The days a card's item can come back: working days after today (or after the card's date,
        /// if later). None for a postcode we don't know or a card older than items are kept.
        /// </summary>
        private List<string> RedeliveryDates(string postcode, string cardDate)
        {
            if (Position(postcode) == null || !DateTime.TryParseExact(cardDate, "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var card)
                || (DateTime.Today - card.Date).TotalDays > Data["maxCardAgeDays"].GetValue<int>())
            {
                return new List<string>();
            }
            var from = card.Date > DateTime.Today ? card.Date : DateTime.Today;
            return WorkingDaysAfter(from, Data["datesOffered"].GetValue<int>()).Select(d => d.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)).ToList();
        }

        private IResult Dates(string postcode, string cardDate) =>
            Results.Json(new JsonObject { ["RedeliveryDates"] = new JsonArray(RedeliveryDates(postcode, cardDate).Select(d => (JsonNode)new JsonObject { ["Id"] = d }).ToArray()) });

        /// <summary>
        /// Post Offices and/or delivery offices (neither flag: both) within the radius of a postcode,
        /// nearest first, each with its distance and map position.
        /// </summary>
        private IResult Offices(string postcode, bool deliveryOffices, bool postOffices)
        {
            var from = Position(postcode);
            if (from == null)
            {
                return Error("UnknownPostcode", 404);
            }
            var types = new List<string>();
            if (postOffices || !deliveryOffices)
            {
                types.Add("PO");
            }
            if (deliveryOffices || !postOffices)
            {
                types.Add("DO");
            }
            var all = Data["offices"].AsArray().Concat(state.Data["servicesNearYou"]?["offices"]?.AsArray() ?? new JsonArray());
            var found = all.Where(o => types.Contains(Text(o, "Type")))
                .Select(o => (Office: o, Miles: Miles(from.Value, o["LocationDetails"]["Latitude"].GetValue<double>(), o["LocationDetails"]["Longitude"].GetValue<double>())))
                .Where(x => x.Miles <= Data["radiusMiles"].GetValue<double>())
                .OrderBy(x => x.Miles)
                .Select(x =>
                {
                    var office = x.Office.DeepClone().AsObject();
                    office.Remove("SpecialStamps");
                    office["LocationDetails"]["Distance"] = Math.Round(x.Miles, 1);
                    office["Address"] = new JsonObject { ["Position"] = new JsonObject { ["Latitude"] = office["LocationDetails"]["Latitude"].DeepClone(), ["Longitude"] = office["LocationDetails"]["Longitude"].DeepClone() } };
                    return (JsonNode)office;
                });
            return Results.Json(new JsonObject
            {
                ["OfficeLocations"] = new JsonArray(found.ToArray()),
                ["SearchType"] = "Postcode",
                ["CallerLocation"] = new JsonObject { ["Latitude"] = from.Value.Lat, ["Longitude"] = from.Value.Lng },
                ["ZoomValue"] = 13
            });
        }

        /// <summary>
        /// A guest books at most DailyBookings redeliveries (and option changes) a day; beyond that
        /// the answer is 401 with the refusal the app recognises.
        /// </summary>
        private IResult GuestAllowance(HttpContext ctx)
        {
            if (Account(ctx) != null)
            {
                return null;
            }
            var key = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "|" + GuestDevice(ctx);
            var used = Store("guestBookingsToday")[key]?.GetValue<int>() ?? 0;
            var rules = Data["guests"];
            if (used >= rules["DailyBookings"].GetValue<int>())
            {
                return Error(401, "401", Text(rules, "LimitMessage"));
            }
            Store("guestBookingsToday")[key] = used + 1;
            return null;
        }

        /// <summary>Stores a booking that names the card, a known postcode, a date offered and an email; answers with its case reference.</summary>
        private IResult Book(HttpContext ctx, JsonObject body)
        {
            if (string.IsNullOrWhiteSpace(Text(body, "NameOnCard")) || string.IsNullOrWhiteSpace(Text(body, "EmailAddress"))
                || !RedeliveryDates(Text(body, "Postcode"), Text(body, "DateOnCard")).Contains(Text(body, "RedeliveryDate")))
            {
                return Error("Invalid");
            }
            var refused = GuestAllowance(ctx);
            if (refused != null)
            {
                return refused;
            }
            var bookings = Store("bookings");
            var booking = body.DeepClone().AsObject();
            booking["CaseReference"] = "RD" + (10000001 + bookings.Count).ToString(CultureInfo.InvariantCulture);
            booking["BookedBy"] = Account(ctx) ?? "guest:" + GuestDevice(ctx);
            bookings[Text(booking, "CaseReference")] = booking;
            return Results.Json(booking);
        }

        private JsonNode Item(string id) => Data["items"][id];

        private bool IsChangeable(string id) => state.Data["mailPieces"][id]?["DeliveryChangeOption"]?.GetValue<bool>() == true && Item(id) != null;

        private IResult Availability(string id)
        {
            if (state.Data["mailPieces"][id] == null)
            {
                return Error(404, "E1144", "We don't have any tracking information for this item yet. Please check back later.");
            }
            return Results.Json(new JsonObject { ["MailPieces"] = new JsonObject { ["Details"] = new JsonObject { ["IsDeliveryChangeAvailable"] = IsChangeable(id) } } });
        }

        /// <summary>The item must be known, changeable and at the postcode given.</summary>
        private IResult Check(string id, string postcode, out JsonNode item, string notChangeable = "NotChangeable")
        {
            item = Item(id);
            if (state.Data["mailPieces"][id] == null)
            {
                return Error("NotFound", 404);
            }
            if (!IsChangeable(id))
            {
                return Error(notChangeable);
            }
            return Squash(postcode) == Squash(Text(state.Data["mailPieces"][id], "Postcode")) ? null : Error("WrongPostcode");
        }

        /// <summary>The item's option types on each of its next working days.</summary>
        private List<(DateTime Day, JsonArray Options)> DatewiseOptions(JsonNode item)
        {
            return WorkingDaysAfter(DateTime.Today, item["Days"].GetValue<int>())
                .Select(day => (day, new JsonArray(item["OptionTypes"].AsArray().Select(t => (JsonNode)new JsonObject { ["OptionType"] = t.DeepClone(), ["OptionGroup"] = item["Group"].DeepClone() }).ToArray())))
                .ToList();
        }

        private IResult Options(string id, string postcode)
        {
            var failure = Check(id, postcode, out var item);
            if (failure != null)
            {
                return failure;
            }
            var last = Store("lastOptionRequests")[id];
            var names = Data["optionNames"].AsObject();
            return Results.Json(new JsonObject
            {
                ["MailPieces"] = new JsonObject
                {
                    ["MailPieceId"] = id,
                    ["Details"] = new JsonObject
                    {
                        ["OriginalAddress"] = item["OriginalAddress"].DeepClone(),
                        ["OriginalNotificationEmail"] = item["OriginalNotificationEmail"].DeepClone(),
                        ["UpdatedNotificationEmail"] = last?["OptionDetails"]?["NotificationEmail"]?.DeepClone()
                    },
                    ["DatewiseOptions"] = new JsonArray(DatewiseOptions(item).Select(x => (JsonNode)new JsonObject { ["OptDt"] = x.Day.ToString("yyyy-MM-dd'T'00:00:00", CultureInfo.InvariantCulture), ["Option"] = x.Options }).ToArray()),
                    ["OptionTypes"] = new JsonArray(item["OptionTypes"].AsArray().Select(t => (JsonNode)new JsonObject { ["OptionType"] = t.DeepClone(), ["OptionName"] = names[t.GetValue<string>()]?.DeepClone() }).ToArray()),
                    ["SafePlaceDetails"] = Data["safePlaces"].DeepClone(),
                    ["LastOptionRequest"] = last?.DeepClone()
                }
            });
        }

        /// <summary>
        /// Stores the option asked for an item (shown as LastOptionRequest next time): it must be
        /// offered on the day asked, a safe place must say where, and the email is required.
        /// </summary>
        private IResult Submit(HttpContext ctx, string id, JsonObject body)
        {
            var failure = Check(id, Text(body, "Postcode"), out var item, "SubmitNotChangeable");
            if (failure != null)
            {
                return failure;
            }
            var details = body["OptionDetails"];
            string type = Text(details, "OptionType");
            bool offered = DateTime.TryParse(Text(details, "RequestedActionDateTime"), CultureInfo.InvariantCulture, DateTimeStyles.None, out var day)
                && DatewiseOptions(item).Any(x => x.Day.Date == day.Date && x.Options.Any(o => Text(o, "OptionType") == type));
            if (!offered)
            {
                return Error("OptionGone");
            }
            if (string.IsNullOrWhiteSpace(Text(details, "NotificationEmail"))
                || (type.EndsWith("safePlaceInflight", StringComparison.OrdinalIgnoreCase) && string.IsNullOrWhiteSpace(Text(body["SafePlaceDetails"], "LocationText"))))
            {
                return Error("Invalid");
            }
            var refused = GuestAllowance(ctx);
            if (refused != null)
            {
                return refused;
            }
            Store("lastOptionRequests")[id] = new JsonObject
            {
                ["OptionDetails"] = new JsonObject { ["OptionType"] = type, ["RequestedActionDateTime"] = day.Date.ToString("yyyy-MM-dd'T'00:00:00", CultureInfo.InvariantCulture), ["NotificationEmail"] = Text(details, "NotificationEmail") },
                ["SafePlaceDetails"] = body["SafePlaceDetails"]?.DeepClone(),
                ["Address"] = body["Address"]?.DeepClone()
            };
            return Results.Json(new JsonObject { ["MailPieceId"] = id });
        }

        /// <summary>A neighbour (or another address) is in the same postcode area.</summary>
        private IResult Neighbour(string postcode, string neighbourPostcode)
        {
            if (!IsPostcode(postcode) || !IsPostcode(neighbourPostcode))
            {
                return Error("UnknownPostcode");
            }
            return Results.Json(new JsonObject { ["Matches"] = Outward(postcode) == Outward(neighbourPostcode) });
        }

        private IEnumerable<JsonNode> AddressBook() =>
            Data["addresses"].AsArray().Concat(state.Data["accounts"]?["addressBook"]?.AsArray() ?? new JsonArray());

        private static string FirstLine(JsonNode a) => string.Join(", ", new[] { Text(a, "FlatName"), Text(a, "PropertyName"), (Text(a, "PropertyNumber") + " " + Text(a, "Street")).Trim() }.Where(x => x.Length > 0));

        private IResult Capture(string postcode)
        {
            if (!IsPostcode(postcode))
            {
                return Error("UnknownPostcode");
            }
            var items = AddressBook().Where(a => Squash(Text(a, "PostCode")) == Squash(postcode))
                .Select(a => (JsonNode)new JsonObject { ["Id"] = Text(a, "Id"), ["Text"] = FirstLine(a), ["Description"] = Text(a, "City") + ", " + Text(a, "PostCode") });
            return Results.Json(new JsonObject { ["Items"] = new JsonArray(items.ToArray()) });
        }

        private IResult Retrieve(string id)
        {
            var a = AddressBook().FirstOrDefault(x => Text(x, "Id") == id);
            if (a == null)
            {
                return Error(404, "E0404", "Address not found");
            }
            string building = string.Join(", ", new[] { Text(a, "FlatName"), Text(a, "PropertyName") }.Where(x => x.Length > 0));
            return Results.Json(new JsonObject
            {
                ["Id"] = id,
                ["BuildingName"] = building,
                ["BuildingNumber"] = Text(a, "PropertyNumber"),
                ["Line1"] = Text(a, "Street"),
                ["City"] = Text(a, "City"),
                ["AdminAreaName"] = Text(a, "County"),
                ["PostalCode"] = Text(a, "PostCode"),
                ["CountryIso2"] = "GB",
                ["Label"] = string.Join("\n", new[] { FirstLine(a), Text(a, "City"), Text(a, "PostCode") }.Where(x => x.Length > 0))
            });
        }
    }
}
