// Stand-in for the stamps back end: barcoded stamps' videos (search by a stamp's barcode, the video library,
// thumbnails, adding a video to a stamp), the stamp check, AR special stamps' embedded messages and the Sunday
// delivery upgrade page, computed from data.json ("stamps") and from what earlier requests stored (videos added,
// upgrades, guests' checks and views by day). Guest tokens are the ones the tracking endpoints issue.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SelveTor.StandInServer.Endpoints
{
    public sealed class StampsEndpoints : IEndpoints
    {
        private const string SessionCookie = "stamps_session";
        private static readonly Regex StampBarcode = new("^JGB([0-9]{2})([A-Z0-9]{3})([A-Z0-9]{12})");

        private ServerState state;

        private JsonObject Stamps => state.Data["stamps"].AsObject();

        public void Map(WebApplication app, ServerState state)
        {
            this.state = state;
            app.MapGet("/pennyblack/v1/media/search", (HttpContext ctx, string barcode) => Locked(() => Search(ctx, barcode)));
            app.MapGet("/pennyblack/v1/medias", (HttpContext ctx, string search) => Locked(() => Medias(ctx, search)));
            app.MapGet("/pennyblack/v1/medias/{id}/thumbnail", (string id) => Locked(() => Thumbnail(id)));
            app.MapPut("/pennyblack/v1/stamps/{barcode}/media", (HttpContext ctx, string barcode, JsonObject body) => Locked(() => AddMedia(ctx, barcode, body)));
            app.MapGet("/stamps/v1/validate", (HttpContext ctx, string barcode) => Locked(() => Validate(ctx, barcode)));
            app.MapGet("/edm/v1/references/{reference}/media", (HttpContext ctx, string reference, int? contentId) => Locked(() => EmbeddedMessage(ctx, reference, contentId)));
            app.MapGet("/stamps/upgrade", (HttpContext ctx, string barcode) => Locked(() => UpgradePage(ctx, barcode)));
            app.MapGet("/stamps/upgrade/payment/thankyou", (HttpContext ctx, string barcode) => Locked(() => Upgrade(ctx, barcode)));
        }

        private IResult Locked(Func<IResult> answer)
        {
            lock (state.Lock)
            {
                return answer();
            }
        }

        private static IResult Error(int status, string code, string message) =>
            Results.Json(new JsonObject { ["ErrorCode"] = code, ["Message"] = message }, statusCode: status);

        private static string Text(JsonNode node, string name) => node?[name]?.GetValue<string>();

        private static string Today => DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        private JsonObject Store(string name)
        {
            if (Stamps[name] is not JsonObject store)
            {
                Stamps[name] = store = new JsonObject();
            }
            return store;
        }

        /// <summary>A stamp's code as the app sends it (upper case, letters and digits up to the item id), or null.</summary>
        private static Match Parse(string barcode) => StampBarcode.Match(Regex.Replace(barcode ?? "", "[^A-Za-z0-9]", "").ToUpperInvariant());

        private static bool IsValid(string expires) => DateTime.Parse(expires, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime() > DateTime.UtcNow;

        /// <summary>The signed-in account of the bearer (or of the given token), or null.</summary>
        private string AccountOf(HttpContext ctx, string token = null)
        {
            token ??= BearerOf(ctx);
            var entry = token == null ? null : state.Data["tokens"]?[token];
            return entry != null && IsValid(Text(entry, "Expires")) ? Text(entry, "Email") : null;
        }

        /// <summary>The device of a valid guest token, or null.</summary>
        private string GuestDeviceOf(HttpContext ctx)
        {
            var token = BearerOf(ctx);
            var entry = token == null ? null : state.Data["tracking"]?["guestTokens"]?[token];
            return entry != null && IsValid(Text(entry, "Expires")) ? Text(entry, "Device") : null;
        }

        private static string BearerOf(HttpContext ctx)
        {
            var header = ctx.Request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null;
        }

        /// <summary>
        /// 401 unless the caller is signed in or holds a guest token; with a daily limit, a guest
        /// device is also refused once it has used the day's allowance (the use is counted here).
        /// </summary>
        private IResult Unauthorised(HttpContext ctx, string limitName = null)
        {
            if (AccountOf(ctx) != null)
            {
                return null;
            }
            var device = GuestDeviceOf(ctx);
            if (device == null)
            {
                return Error(401, "401", "Unauthorised");
            }
            if (limitName != null)
            {
                var counts = Store("guestUsesToday");
                var key = Today + "|" + limitName + "|" + device;
                var used = counts[key]?.GetValue<int>() ?? 0;
                if (used >= Stamps["guests"][limitName].GetValue<int>())
                {
                    return Error(401, "401", "Guest users have limited attempts per day. Log in or register for more.");
                }
                counts[key] = used + 1;
            }
            return null;
        }

        private JsonNode MediaById(string id) => Stamps["media"].AsArray().FirstOrDefault(m => Text(m, "Id") == id);

        private static string StreamUrl(HttpContext ctx, string path) => $"{ctx.Request.Scheme}://{ctx.Request.Host}/media/v1/{path}/manifest";

        private static JsonObject Media(HttpContext ctx, JsonNode media) => new()
        {
            ["Id"] = Text(media, "Id"),
            ["Title"] = Text(media, "Title"),
            ["EndpointUrl"] = StreamUrl(ctx, "videos/" + Text(media, "Id")),
            ["IsDefault"] = media["IsDefault"].GetValue<bool>()
        };

        /// <summary>
        /// The stamp's video, with EditOption for the sender who added it; a stamp with no video (or
        /// none read) answers 404 with the default video.
        /// </summary>
        private IResult Search(HttpContext ctx, string barcode)
        {
            var failure = Unauthorised(ctx);
            if (failure != null)
            {
                return failure;
            }
            var match = Parse(barcode);
            var added = match.Success ? Store("stampMedia")[match.Value] : null;
            var media = added == null ? Stamps["media"].AsArray().First(m => m["IsDefault"].GetValue<bool>()) : MediaById(Text(added, "MediaId"));
            var answer = Media(ctx, media);
            answer.Remove("IsDefault");
            answer["EditOption"] = added != null && string.Equals(Text(added, "Sender"), AccountOf(ctx), StringComparison.OrdinalIgnoreCase);
            return Results.Json(answer, statusCode: added == null ? 404 : 200);
        }

        private IResult Medias(HttpContext ctx, string search)
        {
            var failure = Unauthorised(ctx);
            if (failure != null)
            {
                return failure;
            }
            var medias = Stamps["media"].AsArray()
                .Where(m => string.IsNullOrWhiteSpace(search) || Text(m, "Title").Contains(search.Trim(), StringComparison.OrdinalIgnoreCase))
                .Select(m => (JsonNode)Media(ctx, m));
            return Results.Json(new JsonObject { ["Medias"] = new JsonArray(medias.ToArray()) });
        }

        private IResult Thumbnail(string id)
        {
            var media = MediaById(id);
            return media == null ? Error(404, "E0P4", "No such video.") : Results.Bytes(Convert.FromBase64String(Text(media, "Thumbnail")), "image/png");
        }

        /// <summary>A signed-in sender puts a video on a barcoded stamp; a stamp another sender set keeps theirs.</summary>
        private IResult AddMedia(HttpContext ctx, string barcode, JsonObject body)
        {
            var account = AccountOf(ctx);
            if (account == null)
            {
                return Error(401, "401", "Unauthorised");
            }
            var match = Parse(barcode);
            if (!match.Success || (match.Groups[1].Value != "62" && match.Groups[1].Value != "63"))
            {
                return Error(400, "E0P1", "This is not a barcoded stamp.");
            }
            var media = MediaById(Text(body, "MediaId"));
            if (media == null)
            {
                return Error(400, "E0P4", "No such video.");
            }
            var added = Store("stampMedia")[match.Value];
            if (added != null && !string.Equals(Text(added, "Sender"), account, StringComparison.OrdinalIgnoreCase))
            {
                return Error(409, "E0P3", "This stamp already has a video message from its sender.");
            }
            Store("stampMedia")[match.Value] = new JsonObject { ["MediaId"] = Text(media, "Id"), ["Sender"] = account };
            var answer = Media(ctx, media);
            answer.Remove("IsDefault");
            answer["EditOption"] = true;
            return Results.Json(answer);
        }

        /// <summary>
        /// The stamp check: a barcode of an unknown information type cannot be read (E0V2); a stamp
        /// the seed does not know is not recognised (E0V3); seeded stamps answer their code.
        /// </summary>
        private IResult Validate(HttpContext ctx, string barcode)
        {
            var failure = Unauthorised(ctx, "DailyValidateLimit");
            if (failure != null)
            {
                return failure;
            }
            var rules = Stamps["validate"];
            var match = Parse(barcode);
            string code = !match.Success || !rules["KnownInformationTypes"].AsArray().Any(t => t.GetValue<string>() == match.Groups[1].Value)
                ? "E0V2"
                : Text(rules["Stamps"], match.Value) ?? "E0V3";
            if (code.StartsWith("E"))
            {
                return Error(code == "E0V2" ? 400 : code == "E0V3" ? 404 : 409, code, Text(rules["Messages"], code));
            }
            return Results.Json(new JsonObject
            {
                ["Information"] = new JsonArray(new JsonObject { ["Code"] = code }),
                ["RequestDateTime"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture)
            });
        }

        /// <summary>An AR special stamp's message for a content id; guests have a daily number of views.</summary>
        private IResult EmbeddedMessage(HttpContext ctx, string reference, int? contentId)
        {
            var edm = Stamps["edm"];
            var message = edm["References"][reference ?? ""];
            var failure = Unauthorised(ctx) ?? (message == null || !edm["ContentIds"].AsArray().Any(c => c.GetValue<int>() == contentId)
                ? Error(404, "E0M1", "We couldn't find this stamp's message.")
                : Unauthorised(ctx, "DailyArViewLimit"));
            if (failure != null)
            {
                return failure;
            }
            return Results.Json(new JsonObject
            {
                ["Media"] = new JsonObject
                {
                    ["Id"] = Text(message, "Id"),
                    ["Title"] = Text(message, "Title"),
                    ["EndpointUrl"] = StreamUrl(ctx, "edm/" + Text(message, "Id"))
                }
            });
        }

        /// <summary>
        /// The signed-in user of the upgrade pages: the app's first load sends X-Hybrid-Token, kept
        /// in a cookie for the pages that follow.
        /// </summary>
        private string UpgradeSession(HttpContext ctx)
        {
            string token = ctx.Request.Headers["X-Hybrid-Token"].ToString();
            if (string.IsNullOrEmpty(token))
            {
                token = ctx.Request.Cookies[SessionCookie];
            }
            else
            {
                ctx.Response.Cookies.Append(SessionCookie, token);
            }
            return string.IsNullOrEmpty(token) ? null : AccountOf(ctx, token);
        }

        /// <summary>The service stamp the upgrade is for, or the page explaining why there is none.</summary>
        private IResult UpgradeRefusal(HttpContext ctx, string barcode, out string code)
        {
            var match = Parse(barcode);
            code = match.Value;
            if (UpgradeSession(ctx) == null)
            {
                return Html("Please log in", P("Log in to upgrade your stamp."), 401);
            }
            if (!match.Success || !Stamps["serviceProducts"].AsArray().Any(p => p.GetValue<string>() == match.Groups[2].Value))
            {
                return Html("This stamp can't be upgraded", P("Only Special Delivery and Tracked stamps can be upgraded to Sunday delivery."), 400);
            }
            return Store("upgrades")[code] != null ? Html("Already upgraded", P($"Stamp {code} already has Sunday delivery."), 409) : null;
        }

        private IResult UpgradePage(HttpContext ctx, string barcode)
        {
            var refusal = UpgradeRefusal(ctx, barcode, out string code);
            if (refusal != null)
            {
                return refusal;
            }
            return Html("Upgrade to Sunday delivery",
                P($"Stamp {code}: your item can be delivered on Sunday for {Text(Stamps, "upgradePrice")}.")
                + A("Pay " + Text(Stamps, "upgradePrice"), "/stamps/upgrade/payment/thankyou?barcode=" + WebUtility.UrlEncode(code))
                + Event("Add a video message instead", "AddEDM_" + code));
        }

        private IResult Upgrade(HttpContext ctx, string barcode)
        {
            var refusal = UpgradeRefusal(ctx, barcode, out string code);
            if (refusal != null)
            {
                return refusal;
            }
            Store("upgrades")[code] = new JsonObject { ["Email"] = UpgradeSession(ctx), ["At"] = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture) };
            return Html("Thank you", P($"Stamp {code} now has Sunday delivery.") + Event("Back to home", "CloseJourneyCompleteHome"));
        }

        private static string P(string text) => "<p>" + WebUtility.HtmlEncode(text) + "</p>";

        private static string A(string text, string href) => $"<p><a href=\"{WebUtility.HtmlEncode(href)}\">{WebUtility.HtmlEncode(text)}</a></p>";

        private static string Event(string text, string message) =>
            $"<p><button onclick=\"selveTorEventHandler.postMessage('{WebUtility.HtmlEncode(message)}')\">{WebUtility.HtmlEncode(text)}</button></p>";

        private static IResult Html(string title, string body, int status = 200)
        {
            string t = WebUtility.HtmlEncode(title);
            return Results.Content($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{t}</title></head><body><h1>{t}</h1>{body}</body></html>",
                "text/html; charset=utf-8", Encoding.UTF8, status);
        }
    }
}
