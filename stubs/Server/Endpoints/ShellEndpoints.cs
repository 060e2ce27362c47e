// Stand-in back end for the app shell: the gateway app config, the hosted theme, service messages with
// the app review settings, cookie consent pages, help opening hours, the nearest customer service point,
// push registrations, the abandon survey and config images. State lives under data.json's "shell" key;
// dates are seeded as day offsets from today.
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SelveTor.StandInServer.Endpoints
{
    public sealed class ShellEndpoints : IEndpoints
    {
        private ServerState state;

        private JsonObject Shell => state.Data["shell"].AsObject();

        public void Map(WebApplication app, ServerState state)
        {
            this.state = state;
            app.MapGet("/config/v1/app", (HttpContext ctx, int platform, string version) => Locked(() => AppConfig(ctx, platform, version)));
            app.MapGet("/config/v1/hosted", (HttpContext ctx) => Locked(() => Results.Json(Absolute(ctx, Shell["hostedConfig"].DeepClone()))));
            app.MapGet("/servicemessages/v1/hubs/{hubId}/messages", (HttpContext ctx, int hubId, string appVersion) => Locked(() => ServiceMessages(ctx, hubId, appVersion)));
            app.MapGet("/consent/v1/pages", () => Locked(() => Results.Json(Shell["consentPages"].DeepClone())));
            app.MapGet("/help/v1/opening-hours", () => Locked(OpeningHours));
            app.MapGet("/offices/v1/local", (HttpContext ctx) => LocalServicePoint(ctx));
            app.MapPut("/notifications/v1/installations/{id}", (string id, JsonObject body) => Locked(() => Register(id, body)));
            app.MapDelete("/notifications/v1/installations/{id}", (string id) => Locked(() => Store("installations").Remove(id) ? Results.Ok() : Error(404, "E0404", "Unknown installation")));
            app.MapPost("/survey/v1/abandon", (JsonObject body) => Locked(() => Survey(body)));
            app.MapGet("/media/{name}", (string name) => Locked(() => Shell["media"][name] is JsonNode image
                ? Results.Bytes(Convert.FromBase64String(image.GetValue<string>()), "image/png")
                : Results.NotFound()));
        }

        private IResult Locked(Func<IResult> handler)
        {
            lock (state.Lock)
            {
                return handler();
            }
        }

        /// <summary>
        /// The config of a supported platform; an update is required when the app is older than the
        /// minimum version.
        /// </summary>
        private IResult AppConfig(HttpContext ctx, int platform, string version)
        {
            var config = Shell["appConfig"].AsObject();
            if (!config["Platforms"].AsArray().Any(x => x.GetValue<int>() == platform))
            {
                return Error(404, "E0404", "No config for this platform");
            }
            var answer = Absolute(ctx, config.DeepClone()).AsObject();
            answer.Remove("Platforms");
            answer.Remove("MinimumAppVersion");
            answer["AppUpdateSettings"]["UpdateRequired"] = !Version.TryParse(version, out var current)
                || current < Version.Parse(config["MinimumAppVersion"].GetValue<string>());
            return Results.Json(answer);
        }

        /// <summary>
        /// The hub's messages live today for this app version (a message with MaxAppVersion is for
        /// older versions only), with the app review settings.
        /// </summary>
        private IResult ServiceMessages(HttpContext ctx, int hubId, string appVersion)
        {
            Version.TryParse(appVersion, out var current);
            var messages = new JsonArray();
            foreach (var seed in Shell["serviceMessages"].AsArray())
            {
                var message = seed.DeepClone().AsObject();
                var start = Day(message, "StartOffsetDays");
                var end = message["EndOffsetDays"] == null ? DateTime.MaxValue : Day(message, "EndOffsetDays").AddDays(1);
                var maxVersion = message["MaxAppVersion"]?.GetValue<string>();
                if (message["HubId"].GetValue<int>() != hubId || start > DateTime.Now || end <= DateTime.Now
                    || (maxVersion != null && (current == null || current > Version.Parse(maxVersion))))
                {
                    continue;
                }
                foreach (var key in new[] { "HubId", "StartOffsetDays", "EndOffsetDays", "MaxAppVersion" })
                {
                    message.Remove(key);
                }
                message["StartTime"] = start.ToString("s", CultureInfo.InvariantCulture);
                messages.Add(message);
            }
            return Results.Json(new JsonObject { ["ServiceMessages"] = Absolute(ctx, messages), ["AppReview"] = Shell["appReview"].DeepClone() });
        }

        /// <summary>
        /// Normal hours, and holiday periods whose dates are seeded as offsets from today.
        /// </summary>
        private IResult OpeningHours()
        {
            var seed = Shell["helpOpeningHours"];
            var periods = new JsonArray();
            foreach (var period in seed["HolidayPeriods"].AsArray())
            {
                var days = new JsonArray();
                foreach (var day in period["Days"].AsArray())
                {
                    var copy = day.DeepClone().AsObject();
                    copy.Remove("OffsetDays");
                    copy["Day"] = Date(Day(day, "OffsetDays"));
                    days.Add(copy);
                }
                periods.Add(new JsonObject
                {
                    ["Title"] = period["Title"].DeepClone(),
                    ["DisplayStartDate"] = Date(Day(period, "DisplayStartOffsetDays")),
                    ["DisplayEndDate"] = Date(Day(period, "DisplayEndOffsetDays")),
                    ["StartDate"] = Date(Day(period, "StartOffsetDays")),
                    ["EndDate"] = Date(Day(period, "EndOffsetDays")),
                    ["Days"] = days
                });
            }
            return Results.Json(new JsonObject { ["NormalHours"] = seed["NormalHours"].DeepClone(), ["HolidayPeriods"] = periods });
        }

        /// <summary>
        /// The service point nearest the signed-in user's default address, with its distance in miles.
        /// </summary>
        private IResult LocalServicePoint(HttpContext ctx)
        {
            lock (state.Lock)
            {
                var header = ctx.Request.Headers.Authorization.ToString();
                var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? state.Data["tokens"]?[header[7..].Trim()] : null;
                var email = token != null && DateTime.Parse(token["Expires"].GetValue<string>(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime() > DateTime.UtcNow
                    ? token["Email"]?.GetValue<string>() : null;
                var user = state.Data["accounts"]["users"].AsArray().FirstOrDefault(u => string.Equals(u["Email"]?.GetValue<string>(), email, StringComparison.OrdinalIgnoreCase));
                if (user == null)
                {
                    return Error(401, "E0401", "Token is invalid");
                }
                var address = user["Addresses"].AsArray().FirstOrDefault(a => a["IsDefault"]?.GetValue<bool>() == true) ?? user["Addresses"].AsArray().FirstOrDefault();
                if (address?["Latitude"] == null)
                {
                    return Error(404, "E0404", "No address to search from");
                }
                double lat = address["Latitude"].GetValue<double>(), lng = address["Longitude"].GetValue<double>();
                var nearest = Shell["servicePoints"].AsArray()
                    .Select(p => (Point: p, Miles: Miles(lat, lng, p["LocationDetails"]["Latitude"].GetValue<double>(), p["LocationDetails"]["Longitude"].GetValue<double>())))
                    .OrderBy(x => x.Miles).First();
                var answer = nearest.Point.DeepClone();
                answer["LocationDetails"]["Distance"] = Math.Round(nearest.Miles, 1);
                return Results.Json(answer);
            }
        }

        private IResult Register(string id, JsonObject body)
        {
            if (string.IsNullOrWhiteSpace(body?["PushChannel"]?.ToString()))
            {
                return Error(400, "E0400", "A push channel is required");
            }
            var registration = body.DeepClone().AsObject();
            registration["Updated"] = DateTime.Now.ToString("s", CultureInfo.InvariantCulture);
            Store("installations")[id] = registration;
            return Results.Ok();
        }

        private IResult Survey(JsonObject body)
        {
            int option = body?["SurveyOptionId"]?.GetValue<int>() ?? 0;
            if (option < 1 || option > 7 || (option == 6 && string.IsNullOrWhiteSpace(body["FreeTextAnswer"]?.ToString())))
            {
                return Error(400, "E0400", "Choose an answer");
            }
            ((Store("surveyAnswers")["answers"] ??= new JsonArray()).AsArray()).Add(body.DeepClone());
            return Results.Ok();
        }

        /// <summary>
        /// Addresses seeded as paths ("/media/...") become addresses of this server.
        /// </summary>
        private static JsonNode Absolute(HttpContext ctx, JsonNode node)
        {
            var children = node is JsonObject obj ? obj.Select(x => x.Value) : node is JsonArray array ? array : Enumerable.Empty<JsonNode>();
            foreach (var child in children.ToList())
            {
                if (child is JsonValue value && value.TryGetValue(out string text) && text.StartsWith("/", StringComparison.Ordinal))
                {
                    child.ReplaceWith($"{ctx.Request.Scheme}://{ctx.Request.Host}{text}");
                }
                else
                {
                    Absolute(ctx, child);
                }
            }
            return node;
        }

        private static double Miles(double lat1, double lng1, double lat2, double lng2)
        {
            double Rad(double x) => x * Math.PI / 180;
            double a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lng2 - lng1) / 2), 2);
            return 3958.8 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }

        private static DateTime Day(JsonNode node, string key) => DateTime.Today.AddDays(node[key].GetValue<int>());

        private static string Date(DateTime day) => day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        private JsonObject Store(string name) => (Shell[name] ??= new JsonObject()).AsObject();

        private static IResult Error(int status, string code, string message) =>
            Results.Json(new JsonObject { ["ErrorCode"] = code, ["Message"] = message }, statusCode: status);
    }
}
