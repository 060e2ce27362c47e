// Stand-in back end for the account area: log in, tokens, registration, address lookup,
// account details, addresses and delivery preferences. State lives under data.json's "accounts" key.
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace SelveTor.StandInServer.Endpoints
{
    public sealed class AccountEndpoints : IEndpoints
    {
        /// <summary>Server message for a password that does not match (the app compares it).</summary>
        public const string PasswordMismatch = "Your current password does not match our records";

        public void Map(WebApplication app, ServerState state)
        {
            app.MapPost("/account/v1/login", async (HttpRequest r) => Login(state, await Body(r)));
            app.MapPost("/account/v1/token/refresh", async (HttpRequest r) => Refresh(state, await Body(r)));
            app.MapPost("/account/v1/users", async (HttpRequest r) => Register(state, await Body(r)));

            app.MapGet("/address/v1/find", (string text, string container) => Find(state, text, container));
            app.MapGet("/address/v1/retrieve", (string id) => Retrieve(state, id));
            app.MapGet("/address/v1/serviced", (string postcode) => Results.Json(new JsonObject { ["Serviced"] = IsServiced(state, postcode) }));

            MapUser(app, state, "GET", "/account/v1/details", (u, b, id) => Results.Json(Details(u)));
            MapUser(app, state, "PUT", "/account/v1/details", SaveDetails);
            MapUser(app, state, "PUT", "/account/v1/contact-numbers", (u, b, id) => SaveContactNumbers(state, u, b));
            MapUser(app, state, "PUT", "/account/v1/password", ChangePassword);
            MapUser(app, state, "POST", "/account/v1/delete", (u, b, id) => DeleteAccount(state, u, b));
            MapUser(app, state, "GET", "/account/v1/addresses", (u, b, id) => Results.Json(u["Addresses"]));
            MapUser(app, state, "PUT", "/account/v1/addresses/{id}", (u, b, id) => UpdateAddress(state, u, b, id));
            MapUser(app, state, "GET", "/account/v1/delivery-preferences", (u, b, id) => GetPreferences(u));
            MapUser(app, state, "POST", "/account/v1/delivery-preferences", (u, b, id) => SavePreferences(u, b, false));
            MapUser(app, state, "PUT", "/account/v1/delivery-preferences", (u, b, id) => SavePreferences(u, b, true));
            MapUser(app, state, "DELETE", "/account/v1/delivery-preferences/{id}", DeletePreference);
            MapUser(app, state, "GET", "/preferences/v1/types", (u, b, id) => Results.Json(Root(state)["preferenceTypes"]));
            MapUser(app, state, "GET", "/preferences/v1/selections", (u, b, id) =>
                Results.Json(new JsonObject { ["Response"] = Root(state)["preferenceSelections"]?[id ?? string.Empty]?.DeepClone() ?? new JsonArray() }));
        }

        private static void MapUser(WebApplication app, ServerState state, string method, string pattern, Func<JsonObject, JsonObject, string, IResult> handler)
        {
            app.MapMethods(pattern, new[] { method }, async (HttpRequest r) =>
            {
                JsonObject body = method is "GET" or "DELETE" ? new JsonObject() : await Body(r);
                string id = r.RouteValues["id"]?.ToString() ?? r.Query["genus"].ToString();
                lock (state.Lock)
                {
                    string email = Valid(Store(state, "tokens"), BearerToken(r))?["Email"]?.ToString();
                    JsonObject user = email == null ? null : FindUser(state, email);
                    return user == null ? Error(401, "E0401", "Token is invalid") : handler(user, body, id);
                }
            });
        }

        private static IResult Login(ServerState state, JsonObject body)
        {
            lock (state.Lock)
            {
                JsonObject user = FindUser(state, Text(body, "Email"));
                if (user == null || Text(user, "Password") != Text(body, "Password"))
                {
                    return Error(401, "E0401", "The email address or password you entered is incorrect.");
                }
                if (user["Verified"]?.GetValue<bool>() != true)
                {
                    return Results.Json(new JsonObject { ["EmailVerified"] = false });
                }
                string refreshToken = NewToken();
                Store(state, "refreshTokens")[refreshToken] = new JsonObject
                {
                    ["Email"] = Text(user, "Email"),
                    ["Expires"] = DateTime.UtcNow.AddDays(Root(state)["refreshTokenDays"].GetValue<int>()).ToString("o")
                };
                JsonObject result = IssueAccessToken(state, user);
                result["ExpiresIn"] = Root(state)["accessTokenSeconds"].GetValue<int>();
                result["RefreshToken"] = refreshToken;
                result["Guid"] = Text(user, "Guid");
                result["FirstName"] = Text(user, "FirstName");
                result["EmailVerified"] = true;
                return Results.Json(result);
            }
        }

        private static IResult Refresh(ServerState state, JsonObject body)
        {
            lock (state.Lock)
            {
                string email = Valid(Store(state, "refreshTokens"), Text(body, "RefreshToken"))?["Email"]?.ToString();
                JsonObject user = email == null ? null : FindUser(state, email);
                if (user == null)
                {
                    return Error(401, "E0401", "Token is invalid");
                }
                JsonObject result = IssueAccessToken(state, user);
                result["ExpiresIn"] = Root(state)["accessTokenSeconds"].ToString();
                result["Guid"] = Text(user, "Guid");
                result["FirstName"] = Text(user, "FirstName");
                return Results.Json(result);
            }
        }

        private static IResult Register(ServerState state, JsonObject body)
        {
            lock (state.Lock)
            {
                string email = Text(body, "Email");
                if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(Text(body, "Password")))
                {
                    return Error(400, "E0400", "Please enter the required information.");
                }
                if (FindUser(state, email) != null)
                {
                    return Error(409, "E0409", "An account already exists for this email address.");
                }
                if (body["TermsAndConditions"]?["Accepted"]?.GetValue<bool>() != true)
                {
                    return Error(400, "E0400", "Please accept the terms and conditions.");
                }
                var address = body["Address"]?.DeepClone() as JsonObject ?? new JsonObject();
                address["ID"] = NextAddressId(state);
                address["IsPrimary"] = true;
                address["IsDefault"] = true;
                address["Type"] ??= "Home";
                address["DisplayName"] ??= "Home";
                var user = new JsonObject
                {
                    ["Email"] = email.Trim(),
                    ["Password"] = Text(body, "Password"),
                    ["Verified"] = false,
                    ["Guid"] = Guid.NewGuid().ToString(),
                    ["Title"] = Text(body, "Title") ?? string.Empty,
                    ["FirstName"] = Text(body, "FirstName"),
                    ["LastName"] = Text(body, "LastName"),
                    ["MobileNumber"] = Text(body, "MobileNumber") ?? string.Empty,
                    ["HomeNumber"] = string.Empty,
                    ["Marketing"] = body["MarketingPreferences"]?.DeepClone() ?? new JsonObject(),
                    ["Addresses"] = new JsonArray(address),
                    ["DeliveryPreferences"] = new JsonArray()
                };
                Root(state)["users"].AsArray().Add(user);
                return Results.Json(new JsonObject { ["Email"] = email.Trim(), ["Verified"] = false }, statusCode: 201);
            }
        }

        /// <summary>
        /// Text search over the address book. A search that matches several addresses of one
        /// postcode answers one grouped row whose id is the container of those addresses.
        /// </summary>
        private static IResult Find(ServerState state, string text, string container)
        {
            var items = new JsonArray();
            if (string.IsNullOrWhiteSpace(text) && string.IsNullOrWhiteSpace(container))
            {
                items.Add(new JsonObject { ["Id"] = "", ["Type"] = "Error", ["Text"] = "", ["Description"] = "Text or Container Required" });
                return Results.Json(new JsonObject { ["Items"] = items });
            }
            List<JsonObject> book;
            lock (state.Lock)
            {
                book = Root(state)["addressBook"].AsArray().Select(a => (JsonObject)a.DeepClone()).ToList();
            }
            if (!string.IsNullOrWhiteSpace(container))
            {
                book.Where(a => Squash(Text(a, "PostCode")) == Squash(container)).ToList().ForEach(a => items.Add(AddressRow(a)));
                return Results.Json(new JsonObject { ["Items"] = items });
            }
            string query = Squash(text);
            foreach (var group in book.Where(a => Squash(Line(a) + Text(a, "City") + Text(a, "PostCode")).Contains(query)
                || Squash(Text(a, "PostCode")).StartsWith(query)).GroupBy(a => Text(a, "PostCode")))
            {
                if (group.Count() > 1)
                {
                    items.Add(new JsonObject { ["Id"] = Squash(group.Key), ["Type"] = "Postcode", ["Text"] = group.Key, ["Description"] = $"{Text(group.First(), "City")} - {group.Count()} Addresses" });
                }
                else
                {
                    items.Add(AddressRow(group.First()));
                }
            }
            return Results.Json(new JsonObject { ["Items"] = items });
        }

        private static IResult Retrieve(ServerState state, string id)
        {
            lock (state.Lock)
            {
                JsonNode address = Root(state)["addressBook"].AsArray().FirstOrDefault(a => Text(a, "Id") == id);
                return address == null
                    ? Error(404, "E0404", "Address not found")
                    : Results.Json(new JsonObject { ["Items"] = new JsonArray(address.DeepClone()) });
            }
        }

        private static JsonObject Details(JsonObject user) => new()
        {
            ["Email"] = Text(user, "Email"),
            ["Title"] = Text(user, "Title"),
            ["FirstName"] = Text(user, "FirstName"),
            ["LastName"] = Text(user, "LastName"),
            ["MobileNumber"] = Text(user, "MobileNumber"),
            ["HomeNumber"] = Text(user, "HomeNumber")
        };

        private static IResult SaveDetails(JsonObject user, JsonObject body, string id)
        {
            if (string.IsNullOrWhiteSpace(Text(body, "FirstName")) || string.IsNullOrWhiteSpace(Text(body, "LastName")))
            {
                return Error(400, "E0400", "Please enter the required information.");
            }
            foreach (string key in new[] { "Title", "FirstName", "LastName" })
            {
                user[key] = (Text(body, key) ?? string.Empty).Trim();
            }
            return Results.Json(Details(user));
        }

        /// <summary>
        /// Changing the numbers changes what the access token carries, so a new one is issued.
        /// </summary>
        private static IResult SaveContactNumbers(ServerState state, JsonObject user, JsonObject body)
        {
            if (string.IsNullOrWhiteSpace(Text(body, "MobileNumber")))
            {
                return Error(400, "E0400", "Please enter the required information.");
            }
            user["MobileNumber"] = Text(body, "MobileNumber").Trim();
            user["HomeNumber"] = (Text(body, "HomeNumber") ?? string.Empty).Trim();
            return Results.Json(IssueAccessToken(state, user));
        }

        private static IResult ChangePassword(JsonObject user, JsonObject body, string id)
        {
            if (Text(body, "CurrentPassword") != Text(user, "Password"))
            {
                return Result("Error", PasswordMismatch);
            }
            if (string.IsNullOrEmpty(Text(body, "NewPassword")) || Text(body, "NewPassword") == Text(user, "Password"))
            {
                return Result("Error", "Your new password must be different from your current password.");
            }
            user["Password"] = Text(body, "NewPassword");
            return Result("Success", "Your password has been updated");
        }

        private static IResult DeleteAccount(ServerState state, JsonObject user, JsonObject body)
        {
            if (Text(body, "Password") != Text(user, "Password"))
            {
                return Error(400, "E0400", PasswordMismatch);
            }
            Root(state)["users"].AsArray().Remove(user);
            string email = Text(user, "Email");
            foreach (string store in new[] { "tokens", "refreshTokens" })
            {
                JsonObject tokens = Store(state, store);
                foreach (var key in tokens.Where(t => Text(t.Value, "Email") == email).Select(t => t.Key).ToList())
                {
                    tokens.Remove(key);
                }
            }
            return Result("Success", null);
        }

        /// <summary>
        /// An address outside the served postcodes is refused. Lines edited by hand lose the delivery
        /// point (only a looked-up address has one), and preferences tied to the old delivery point
        /// are dropped when it changes.
        /// </summary>
        private static IResult UpdateAddress(ServerState state, JsonObject user, JsonObject body, string id)
        {
            JsonObject address = user["Addresses"].AsArray().OfType<JsonObject>().FirstOrDefault(a => Text(a, "ID") == id);
            if (address == null)
            {
                return Error(404, "E0404", "Address not found");
            }
            if (!IsServiced(state, Text(body, "PostCode")))
            {
                return Error(400, "E1400", "Sorry, we don't deliver to this postcode. Please enter a different address.");
            }
            if (body["AddressEdited"]?.GetValue<bool>() == true)
            {
                body["Dps"] = string.Empty;
                body["DpsFlag"] = string.Empty;
            }
            if (Text(body, "Dps") != Text(address, "Dps"))
            {
                user["DeliveryPreferences"] = new JsonArray();
            }
            foreach (string key in new[] { "DisplayName", "FlatName", "PropertyName", "PropertyNumber", "Street", "City", "County", "PostCode", "Country", "Dps", "DpsFlag" })
            {
                address[key] = (Text(body, key) ?? string.Empty).Trim();
            }
            address["Latitude"] = body["Latitude"]?.DeepClone() ?? 0;
            address["Longitude"] = body["Longitude"]?.DeepClone() ?? 0;
            return Results.Json(new JsonObject { ["Address"] = address.DeepClone() });
        }

        private static IResult GetPreferences(JsonObject user)
        {
            JsonArray list = user["DeliveryPreferences"].AsArray();
            return list.Count == 0
                ? Error(500, "E0000", "No delivery preferences found")
                : Results.Json(new JsonObject { ["DeliveryPreferenceModel"] = list.DeepClone() });
        }

        /// <summary>
        /// POST adds each preference (a new safe place replaces the old one); PUT rewrites the ones
        /// named by ID and starts their year again.
        /// </summary>
        private static IResult SavePreferences(JsonObject user, JsonObject body, bool update)
        {
            JsonArray list = user["DeliveryPreferences"].AsArray();
            var saved = new JsonArray();
            foreach (JsonObject item in body["DeliveryPreferenceModel"]?.AsArray().OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
            {
                if (string.IsNullOrWhiteSpace(Text(item, "Value")) || string.IsNullOrWhiteSpace(Text(item, "Subtype")))
                {
                    return Error(400, "E0400", "Please enter the required information.");
                }
                JsonObject existing = update
                    ? list.OfType<JsonObject>().FirstOrDefault(p => Text(p, "ID") == Text(item, "ID"))
                    : list.OfType<JsonObject>().FirstOrDefault(p => Text(p, "Subtype") == Text(item, "Subtype"));
                if (update && existing == null)
                {
                    return Error(404, "E0404", "Delivery preference not found");
                }
                if (existing == null)
                {
                    existing = new JsonObject { ["ID"] = "dp-" + NewToken()[..8].ToLowerInvariant(), ["ConsentDate"] = Now() };
                    list.Add(existing);
                }
                foreach (string key in new[] { "Type", "Subtype", "Value", "Description", "Instruction" })
                {
                    existing[key] = Text(item, key) ?? string.Empty;
                }
                existing["StartDate"] = Now();
                existing["EndDate"] = DateTime.Now.AddYears(1).ToString("s");
                saved.Add(existing.DeepClone());
            }
            return Results.Json(new JsonObject { ["DeliveryPreferenceModel"] = saved });
        }

        private static IResult DeletePreference(JsonObject user, JsonObject body, string id)
        {
            JsonArray list = user["DeliveryPreferences"].AsArray();
            JsonNode item = list.FirstOrDefault(p => Text(p, "ID") == id);
            if (item == null)
            {
                return Error(404, "E0404", "Delivery preference not found");
            }
            list.Remove(item);
            return Results.Json(new JsonObject { ["DeliveryPreferenceModel"] = new JsonArray() });
        }

        private static JsonObject IssueAccessToken(ServerState state, JsonObject user)
        {
            string token = NewToken();
            Store(state, "tokens")[token] = new JsonObject
            {
                ["Email"] = Text(user, "Email"),
                ["Expires"] = DateTime.UtcNow.AddSeconds(Root(state)["accessTokenSeconds"].GetValue<int>()).ToString("o")
            };
            return new JsonObject { ["AccessToken"] = token, ["TokenType"] = "Bearer" };
        }

        private static JsonNode Valid(JsonObject store, string token)
        {
            JsonNode entry = string.IsNullOrEmpty(token) ? null : store[token];
            return entry != null && DateTime.Parse(Text(entry, "Expires")).ToUniversalTime() > DateTime.UtcNow ? entry : null;
        }

        private static bool IsServiced(ServerState state, string postcode)
        {
            lock (state.Lock)
            {
                string code = Squash(postcode);
                return code.Length > 0 && !Root(state)["unservicedPostcodePrefixes"].AsArray().Any(p => code.StartsWith(p.ToString()));
            }
        }

        private static JsonObject AddressRow(JsonObject a) => new()
        {
            ["Id"] = Text(a, "Id"),
            ["Type"] = "Address",
            ["Text"] = Line(a),
            ["Description"] = $"{Text(a, "City")}, {Text(a, "PostCode")}"
        };

        private static string Line(JsonNode a) => string.Join(" ", new[] { "FlatName", "PropertyName", "PropertyNumber", "Street" }
            .Select(k => Text(a, k)).Where(v => !string.IsNullOrWhiteSpace(v) && v != "-"));

        private static int NextAddressId(ServerState state) => Root(state)["users"].AsArray()
            .SelectMany(u => u["Addresses"].AsArray()).Select(a => a["ID"].GetValue<int>()).DefaultIfEmpty(100).Max() + 1;

        private static JsonObject FindUser(ServerState state, string email) => Root(state)["users"].AsArray().OfType<JsonObject>()
            .FirstOrDefault(u => string.Equals(Text(u, "Email"), email?.Trim(), StringComparison.OrdinalIgnoreCase));

        private static JsonObject Root(ServerState state) => state.Data["accounts"].AsObject();

        /// <summary>
        /// Access tokens live in the top-level "tokens" store ({Email, Expires} by token), where other
        /// areas' endpoints look up the signed-in caller; refresh tokens stay under "accounts".
        /// </summary>
        private static JsonObject Store(ServerState state, string name) =>
            ((name == "tokens" ? state.Data : Root(state))[name] ??= new JsonObject()).AsObject();

        private static string BearerToken(HttpRequest request)
        {
            string header = request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null;
        }

        private static async Task<JsonObject> Body(HttpRequest request)
        {
            try
            {
                return (await JsonNode.ParseAsync(request.Body)) as JsonObject ?? new JsonObject();
            }
            catch (System.Text.Json.JsonException)
            {
                return new JsonObject();
            }
        }

        private static string Text(JsonNode node, string key) => node?[key]?.ToString();

        private static string Squash(string text) => new string((text ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();

        private static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24));

        private static string Now() => DateTime.Now.ToString("s");

        private static IResult Error(int status, string code, string message) =>
            Results.Json(new JsonObject { ["ErrorCode"] = code, ["Message"] = message }, statusCode: status);

        private static IResult Result(string type, string message) => Results.Json(new JsonObject { ["Type"] = type, ["Message"] = message });
    }
}
