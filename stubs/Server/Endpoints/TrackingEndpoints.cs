// Stand-in for the tracking back end: events, history, summary, proof of delivery, documents (PAN),
// pending items and guest tokens, computed from data.json ("mailPieces", "tracking") and from what
// earlier requests stored (items tracked, deleted, postcode attempts, guest tokens).
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SelveTor.StandInServer.Endpoints
{
    public sealed class TrackingEndpoints : IEndpoints
    {
        private ServerState state;

        private JsonObject Tracking => state.Data["tracking"].AsObject();

        public void Map(WebApplication app, ServerState state)
        {
            this.state = state;
            app.MapGet("/tracking/v1/mailpieces/{id}/events", (HttpContext ctx, string id, string postcode) => Locked(() => Events(ctx, id.ToUpperInvariant(), postcode)));
            app.MapGet("/tracking/v1/mailpieces/{id}/signature", (HttpContext ctx, string id) => Locked(() => Proof(ctx, id.ToUpperInvariant(), "Signature")));
            app.MapGet("/tracking/v1/mailpieces/{id}/safeplace", (HttpContext ctx, string id) => Locked(() => Proof(ctx, id.ToUpperInvariant(), "SafePlace")));
            app.MapGet("/tracking/v1/hmpo/pan/{pan}/validate", (HttpContext ctx, string pan) => Locked(() => ValidatePan(ctx, pan)));
            app.MapGet("/tracking/v1/hmpo/pan/{pan}/events", (HttpContext ctx, string pan, string postcode) => Locked(() => Documents(ctx, pan, postcode)));
            app.MapGet("/tracking/v1/mailpieces/history", (HttpContext ctx, int? limit) => Locked(() => History(ctx, limit ?? 30)));
            app.MapDelete("/tracking/v1/mailpieces/history", (HttpContext ctx, string mailPieceIds) => Locked(() => Delete(ctx, mailPieceIds)));
            app.MapGet("/tracking/v1/mailpieces/summary", (HttpContext ctx, string jwt) => Locked(() => Summary(ctx, jwt)));
            app.MapGet("/tracking/v1/mailpieces/pending", (HttpContext ctx) => Locked(() => Pending(ctx)));
            app.MapPut("/tracking/v1/mailpieces/history/{id}/alias", (HttpContext ctx, string id, JsonObject body) => Locked(() => Alias(ctx, id.ToUpperInvariant(), body)));
            app.MapPost("/tracking/v1/subscriptions/push/{id}", (HttpContext ctx, string id) => Locked(() => Subscribe(ctx, "push", null, id.ToUpperInvariant(), true)));
            app.MapDelete("/tracking/v1/subscriptions/push/{id}", (HttpContext ctx, string id) => Locked(() => Subscribe(ctx, "push", null, id.ToUpperInvariant(), false)));
            app.MapPost("/tracking/v1/subscriptions/users/{userId}/{id}", (HttpContext ctx, string userId, string id) => Locked(() => Subscribe(ctx, "updates", userId, id.ToUpperInvariant(), true)));
            app.MapDelete("/tracking/v1/subscriptions/users/{userId}/{id}", (HttpContext ctx, string userId, string id) => Locked(() => Subscribe(ctx, "updates", userId, id.ToUpperInvariant(), false)));
            app.MapGet("/tracking/v1/senderlogos/{name}", (string name) => Locked(() => SenderLogo(name)));
            app.MapPost("/anon/v1/token", (JsonObject body) => Locked(() => GuestToken(body)));
        }

        private IResult Locked(Func<IResult> answer)
        {
            lock (state.Lock)
            {
                return answer();
            }
        }

        private static IResult Error(int status, string code, string message, string title = null) =>
            Results.Json(new JsonObject { ["ErrorCode"] = code, ["Title"] = title, ["Message"] = message }, statusCode: status);

        private static string BearerOf(HttpContext ctx)
        {
            var header = ctx.Request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null;
        }

        /// <summary>The signed-in account the bearer token was issued to, or null (a guest, or an expired token).</summary>
        private string AccountOf(HttpContext ctx)
        {
            var token = BearerOf(ctx);
            var entry = token == null ? null : state.Data["tokens"]?[token];
            return entry != null && DateTime.Parse(entry["Expires"].GetValue<string>(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime() > DateTime.UtcNow
                ? entry["Email"]?.GetValue<string>()
                : null;
        }

        /// <summary>The device of a valid guest token, or null.</summary>
        private string GuestDeviceOf(HttpContext ctx)
        {
            var token = BearerOf(ctx);
            var entry = token == null ? null : Store("guestTokens")[token];
            return entry != null && DateTime.Parse(entry["Expires"].GetValue<string>(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) > DateTime.UtcNow
                ? entry["Device"].GetValue<string>()
                : null;
        }

        /// <summary>
        /// Callers are signed in or hold a guest token; a guest may look up DailyTrackLimit different
        /// items a day, after which the answer is 401 (the app offers to log in).
        /// </summary>
        private IResult Unauthorised(HttpContext ctx, string id)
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
            if (id == null)
            {
                return null;
            }
            var key = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "|" + device;
            if (Store("guestItemsToday")[key] is not JsonArray items)
            {
                Store("guestItemsToday")[key] = items = new JsonArray();
            }
            if (!items.Any(x => x.GetValue<string>() == id))
            {
                if (items.Count >= Tracking["guests"]["DailyTrackLimit"].GetValue<int>())
                {
                    return Error(401, "401", Tracking["guests"]["TrackLimitMessage"].GetValue<string>());
                }
                items.Add(id);
            }
            return null;
        }

        private JsonObject Store(string name)
        {
            if (Tracking[name] is not JsonObject store)
            {
                Tracking[name] = store = new JsonObject();
            }
            return store;
        }

        /// <summary>The account's tracked items, most recent first.</summary>
        private JsonArray HistoryOf(string account)
        {
            var history = Tracking["history"].AsObject();
            if (history[account] is not JsonArray list)
            {
                history[account] = list = new JsonArray();
            }
            return list;
        }

        private IResult Events(HttpContext ctx, string id, string postcode)
        {
            var failure = Unauthorised(ctx, id) ?? NoTracking(id);
            if (failure != null)
            {
                return failure;
            }
            var piece = state.Data["mailPieces"][id].AsObject();
            var caller = BearerOf(ctx);
            var verified = Store("verified");
            if (!string.IsNullOrWhiteSpace(postcode))
            {
                var attempts = Store("postcodeAttempts");
                var rules = Tracking["postcodeAttempts"];
                var key = caller + "|" + id;
                var limit = rules["Limit"].GetValue<int>();
                var used = attempts[key]?.GetValue<int>() ?? 0;
                if (used >= limit)
                {
                    return Error(429, rules["ErrorCode"].GetValue<string>(), rules["Blocked"].GetValue<string>(), rules["Title"].GetValue<string>());
                }
                if (Normalise(postcode) != Normalise(piece["Postcode"].GetValue<string>()))
                {
                    attempts[key] = ++used;
                    var left = limit - used;
                    var message = left == 0 ? rules["Blocked"] : left == 1 ? rules["LastWrong"] : rules["Wrong"];
                    return Error(left == 0 ? 429 : 400, rules["ErrorCode"].GetValue<string>(), string.Format(message.GetValue<string>(), left), rules["Title"].GetValue<string>());
                }
                verified[caller + "|" + id] = true;
            }
            var account = AccountOf(ctx);
            if (account != null)
            {
                var history = HistoryOf(account);
                if (!history.Any(x => x["MailPieceId"].GetValue<string>() == id))
                {
                    history.Insert(0, new JsonObject { ["MailPieceId"] = id, ["Alias"] = "" });
                }
            }
            var footer = new JsonObject { ["Warnings"] = new JsonArray() };
            if (account == null && HasProof(piece) && verified[caller + "|" + id] == null)
            {
                footer["Warnings"].AsArray().Add(new JsonObject { ["WarningCode"] = "W1001", ["WarningDescription"] = "Verify the postcode to see the proof of delivery." });
            }
            return Results.Json(new JsonObject { ["MailPieces"] = MailPiece(ctx, id, piece, true), ["IntegrationFooter"] = footer });
        }

        private static bool HasProof(JsonObject piece) => piece["Signature"] != null || piece["SafePlace"] != null;

        private static string Normalise(string postcode) => Regex.Replace(postcode ?? "", "\\s", "").ToUpperInvariant();

        /// <summary>The error for a number with no tracking, or null when the item is known.</summary>
        private IResult NoTracking(string id)
        {
            var partner = Tracking["partnerCarrier"];
            if (partner["Prefixes"].AsArray().Any(p => id.StartsWith(p.GetValue<string>())))
            {
                return Error(400, partner["ErrorCode"].GetValue<string>(), partner["Message"].GetValue<string>());
            }
            if (state.Data["mailPieces"][id] != null)
            {
                return null;
            }
            var error = Tracking["noTracking"][id] ?? Tracking["noTrackingDefault"];
            return Error(404, error["ErrorCode"].GetValue<string>(), error["Message"].GetValue<string>());
        }

        /// <summary>The item as the API shows it; the summary leaves out the events.</summary>
        private JsonObject MailPiece(HttpContext ctx, string id, JsonObject piece, bool withEvents)
        {
            var root = ctx.Request.Scheme + "://" + ctx.Request.Host;
            var events = (JsonArray)Dates(piece["Events"].DeepClone());
            var last = events.FirstOrDefault();
            var summary = piece["Summary"].DeepClone().AsObject();
            summary["LastEventDateTime"] = last?["EventDateTime"]?.DeepClone();
            var links = new JsonObject { ["DeliveryChangeOption"] = new JsonObject { ["Href"] = piece["DeliveryChangeOption"] != null ? root + "/tracking/v1/mailpieces/" + id + "/deliverychange" : null } };
            if (piece["Signature"] != null)
            {
                links["Signature"] = new JsonObject { ["Href"] = root + "/tracking/v1/mailpieces/" + id + "/signature" };
            }
            if (piece["SafePlace"] != null)
            {
                links["SafePlace"] = new JsonObject { ["Href"] = root + "/tracking/v1/mailpieces/" + id + "/safeplace" };
            }
            var result = new JsonObject
            {
                ["MailPieceId"] = id,
                ["Status"] = "200",
                ["StatusCategory"] = summary["StatusCategory"]?.DeepClone(),
                ["LastEventCode"] = summary["LastEventCode"]?.DeepClone(),
                ["LastEventDateTime"] = last?["EventDateTime"]?.DeepClone(),
                ["Summary"] = summary,
                ["EstimatedDelivery"] = Dates(piece["EstimatedDelivery"]?.DeepClone()) ?? new JsonObject(),
                ["Links"] = links,
                ["DeliveryInfo"] = new JsonObject { ["EnableEDWMap"] = piece["EnableEDWMap"]?.GetValue<bool>() ?? false }
            };
            if (withEvents)
            {
                result["Events"] = events;
            }
            if (piece["Sender"] is JsonNode sender)
            {
                var name = sender.GetValue<string>();
                result["Preadvice"] = new JsonObject { ["SenderName"] = name, ["SenderLogo"] = root + "/tracking/v1/senderlogos/" + Uri.EscapeDataString(name) };
            }
            return result;
        }

        /// <summary>Turns the seed's relative dates ("today-1T10:42", "today+1") into dates of today's calendar.</summary>
        private static JsonNode Dates(JsonNode node)
        {
            switch (node)
            {
                case JsonObject o:
                    foreach (var key in o.Select(p => p.Key).ToList())
                    {
                        var changed = Dates(o[key]);
                        if (!ReferenceEquals(changed, o[key]))
                        {
                            o[key] = changed;
                        }
                    }
                    return o;
                case JsonArray a:
                    for (var i = 0; i < a.Count; i++)
                    {
                        var changed = Dates(a[i]);
                        if (!ReferenceEquals(changed, a[i]))
                        {
                            a[i] = changed;
                        }
                    }
                    return a;
                case JsonValue v when v.TryGetValue<string>(out var s) && Regex.Match(s, "^today([+-]\\d+)?(T\\d\\d:\\d\\d)?$") is { Success: true } m:
                    var day = DateTime.Today.AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 0);
                    return m.Groups[2].Success
                        ? day.Add(TimeSpan.Parse(m.Groups[2].Value[1..], CultureInfo.InvariantCulture)).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)
                        : day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                default:
                    return node;
            }
        }

        private IResult Proof(HttpContext ctx, string id, string kind)
        {
            var proof = state.Data["mailPieces"][id]?[kind];
            if (proof == null)
            {
                return Error(404, "E1149", "There is no proof of delivery for this item.");
            }
            var unauthorised = Unauthorised(ctx, null);
            if (unauthorised != null)
            {
                return unauthorised;
            }
            if (AccountOf(ctx) == null && Store("verified")[BearerOf(ctx) + "|" + id] == null)
            {
                return Error(403, "E1148", "Verify the postcode to see the proof of delivery.");
            }
            var answer = new JsonObject { ["MailPieceId"] = id };
            if (kind == "Signature")
            {
                answer["RecipientName"] = proof["RecipientName"].DeepClone();
                answer["SignatureDateTime"] = Dates(state.Data["mailPieces"][id]["Events"][0]["EventDateTime"].DeepClone());
                answer["Image"] = proof["Image"].DeepClone();
            }
            else
            {
                answer["LocationText"] = proof["LocationText"].DeepClone();
                answer["Image"] = proof["Image"].DeepClone();
            }
            return Results.Json(answer);
        }

        private IResult History(HttpContext ctx, int limit)
        {
            var account = AccountOf(ctx);
            if (account == null)
            {
                return Error(401, "401", "Unauthorised");
            }
            var ids = HistoryOf(account).Take(limit).Select(x => x.DeepClone()).ToArray();
            var jwt = Guid.NewGuid().ToString("N");
            Store("summaryTokens")[jwt] = new JsonArray(ids.Select(x => (JsonNode)JsonValue.Create(x["MailPieceId"].GetValue<string>())).ToArray());
            return Results.Json(new JsonObject { ["Jwt"] = jwt, ["DeletedReferenceNumber"] = "", ["MailPieces"] = new JsonArray(ids) });
        }

        private IResult Delete(HttpContext ctx, string mailPieceIds)
        {
            var account = AccountOf(ctx);
            if (account == null)
            {
                return Error(401, "401", "Unauthorised");
            }
            var ids = (mailPieceIds ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var history = HistoryOf(account);
            foreach (var item in history.Where(x => ids.Contains(x["MailPieceId"].GetValue<string>())).ToList())
            {
                history.Remove(item);
            }
            return Results.Json(new JsonObject { ["DeletedReferenceNumber"] = string.Join(",", ids) });
        }

        private IResult Summary(HttpContext ctx, string jwt)
        {
            if (AccountOf(ctx) == null || jwt == null || Store("summaryTokens")[jwt] is not JsonArray ids)
            {
                return Error(401, "401", "Unauthorised");
            }
            var pieces = new JsonArray();
            foreach (var id in ids.Select(x => x.GetValue<string>()))
            {
                if (state.Data["mailPieces"][id] is JsonObject piece)
                {
                    pieces.Add(MailPiece(ctx, id, piece, false));
                }
                else
                {
                    var error = Tracking["noTracking"][id] ?? Tracking["noTrackingDefault"];
                    pieces.Add(new JsonObject { ["MailPieceId"] = id, ["Status"] = "404", ["Error"] = error.DeepClone() });
                }
            }
            return Results.Json(new JsonObject { ["MailPieces"] = pieces });
        }

        private IResult Pending(HttpContext ctx)
        {
            var account = AccountOf(ctx);
            if (account == null)
            {
                return Error(401, "401", "Unauthorised");
            }
            var pending = Tracking["pending"].AsObject();
            return Results.Json(new JsonObject { ["Mailpieces"] = Dates(pending[account]?.DeepClone() ?? new JsonArray()) });
        }

        private IResult Alias(HttpContext ctx, string id, JsonObject body)
        {
            var account = AccountOf(ctx);
            if (account == null)
            {
                return Error(401, "401", "Unauthorised");
            }
            var alias = body?["Alias"]?.GetValue<string>() ?? "";
            var history = HistoryOf(account);
            if (history.FirstOrDefault(x => x["MailPieceId"].GetValue<string>() == id) is not JsonObject item)
            {
                history.Insert(0, item = new JsonObject { ["MailPieceId"] = id });
            }
            item["Alias"] = alias;
            return Results.Json(new JsonObject { ["MailPieces"] = new JsonArray(item.DeepClone()) });
        }

        /// <summary>Push messages by account, delivery updates by user id.</summary>
        private IResult Subscribe(HttpContext ctx, string kind, string userId, string id, bool subscribe)
        {
            var account = AccountOf(ctx);
            if (account == null)
            {
                return Error(401, "401", "Unauthorised");
            }
            var store = (Store("subscriptions")[kind] ??= new JsonObject()).AsObject();
            var owner = userId ?? account;
            if (store[owner] is not JsonArray ids)
            {
                store[owner] = ids = new JsonArray();
            }
            var existing = ids.FirstOrDefault(x => x.GetValue<string>() == id);
            if (subscribe && existing == null)
            {
                ids.Add(id);
            }
            else if (!subscribe && existing != null)
            {
                ids.Remove(existing);
            }
            return Results.Json(new JsonObject { ["MailPieceId"] = id, ["Subscribed"] = subscribe });
        }

        private IResult SenderLogo(string name)
        {
            var logo = Tracking["senders"][name];
            return logo == null ? Results.NotFound() : Results.Bytes(Convert.FromBase64String(logo.GetValue<string>()), "image/png");
        }

        private IResult ValidatePan(HttpContext ctx, string pan)
        {
            return Unauthorised(ctx, null) ?? (Tracking["documents"][pan] == null
                ? Error(404, "E1671", "We don't recognise this application number.")
                : Results.Json(new JsonObject { ["PanNumber"] = pan }));
        }

        private IResult Documents(HttpContext ctx, string pan, string postcode)
        {
            var unauthorised = Unauthorised(ctx, null);
            if (unauthorised != null)
            {
                return unauthorised;
            }
            var application = Tracking["documents"][pan];
            if (application == null)
            {
                return Error(404, "E1671", "We don't recognise this application number.");
            }
            if (Normalise(postcode) != Normalise(application["Postcode"].GetValue<string>()))
            {
                return Error(400, "E1672", string.IsNullOrWhiteSpace(postcode) ? "Enter the postcode of the application." : "The postcode doesn't match the application.");
            }
            var documents = new JsonArray();
            foreach (var document in application["Documents"].AsArray())
            {
                var id = document["TrackingId"].GetValue<string>();
                var piece = MailPiece(ctx, id, state.Data["mailPieces"][id].AsObject(), false);
                documents.Add(new JsonObject
                {
                    ["TrackingId"] = id,
                    ["DocumentType"] = document["DocumentType"].DeepClone(),
                    ["StatusDescription"] = piece["Summary"]["StatusDescription"].DeepClone(),
                    ["LastEventDateTime"] = piece["LastEventDateTime"]?.DeepClone()
                });
            }
            return Results.Json(new JsonObject { ["PanNumber"] = pan, ["Documents"] = documents });
        }

        /// <summary>A guest token for a device; each device has a daily allowance (E0007 when used up).</summary>
        private IResult GuestToken(JsonObject body)
        {
            var rules = Tracking["guests"];
            var device = body?["DeviceId"]?.GetValue<string>() ?? "";
            var counts = Store("guestTokensToday");
            var key = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "|" + device;
            var used = counts[key]?.GetValue<int>() ?? 0;
            if (used >= rules["DailyTokenLimit"].GetValue<int>())
            {
                return Error(429, "E0007", rules["LimitMessage"].GetValue<string>());
            }
            counts[key] = used + 1;
            var token = Guid.NewGuid().ToString("N");
            var lifetime = rules["TokenLifetimeSeconds"].GetValue<int>();
            Store("guestTokens")[token] = new JsonObject { ["Device"] = device, ["Expires"] = DateTime.UtcNow.AddSeconds(lifetime).ToString("o") };
            return Results.Json(new JsonObject { ["AccessToken"] = token, ["ExpiresIn"] = rules["TokenLifetimeSeconds"].DeepClone() });
        }
    }
}
