// Stand-in back end for the site's web pages the app shows in its web views: the app's own pages (help,
// legal, accessibility, returns, redirection, shop, competition, surveys) and the hybrid journeys (send an
// item with its basket and payment, booking and viewing collections, paying a fee). Pages are plain HTML
// with a <title>; links are <a href>, page events the app's script bridge receives are buttons calling
// selveTorEventHandler.postMessage. A hybrid page knows the user by the X-Hybrid-Token header of the app's
// first load (a token the account endpoints issued), then by the session cookie it sets. State lives under
// data.json's "web" key; a signed-in user's orders and collections are also kept where Purchase history reads them.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace SelveTor.StandInServer.Endpoints
{
    public sealed class WebEndpoints : IEndpoints
    {
        private const string SessionCookie = "hybrid_session";
        private const string GuestCookie = "hybrid_guest";

        private ServerState state;

        private JsonObject Web => state.Data["web"].AsObject();

        public void Map(WebApplication app, ServerState state)
        {
            this.state = state;
            foreach (var (path, page) in Web["pages"].AsObject())
            {
                string name = path;
                app.MapGet("/" + path, (HttpContext ctx) => Locked(() => SitePage(ctx, name)));
                if (page["Survey"]?.GetValue<bool>() == true)
                {
                    app.MapGet("/" + path + "/confirmation", (HttpContext ctx, string rating) => Locked(() => SurveyAnswer(ctx, name, rating)));
                }
            }

            app.MapGet("/hybrid/send/youritem", (HttpContext ctx, string format) => Locked(() => YourItem(ctx, format)));
            app.MapGet("/hybrid/send/service", (HttpContext ctx, string format) => Locked(() => Services(ctx, format)));
            app.MapGet("/hybrid/basket", (HttpContext ctx) => Locked(() => Basket(ctx)));
            app.MapGet("/hybrid/basket/add", (HttpContext ctx, string format, string service) => Locked(() => AddToBasket(ctx, format, service)));
            app.MapGet("/hybrid/payment", (HttpContext ctx) => Locked(() => Payment(ctx)));
            app.MapGet("/hybrid/payment/thankyou", (HttpContext ctx) => Locked(() => Pay(ctx)));
            app.MapGet("/hybrid/labels/{reference}.pdf", (HttpContext ctx, string reference) => Locked(() => Labels(ctx, reference)));
            app.MapGet("/hybrid/collection", (HttpContext ctx) => Locked(() => BookCollection(ctx)));
            app.MapGet("/hybrid/collection/book", (HttpContext ctx, string date) => Locked(() => Book(ctx, date)));
            app.MapGet("/hybrid/collections", (HttpContext ctx) => Locked(() => Collections(ctx, null)));
            app.MapGet("/hybrid/collections/{id}", (HttpContext ctx, string id) => Locked(() => Collections(ctx, id)));
            app.MapGet("/hybrid/pay-a-fee", (HttpContext ctx, string reference) => Locked(() => Fee(ctx, reference)));
            app.MapGet("/hybrid/pay-a-fee/payment/thankyou", (HttpContext ctx, string reference) => Locked(() => PayFee(ctx, reference)));
        }

        private IResult Locked(Func<IResult> handler)
        {
            lock (state.Lock)
            {
                return handler();
            }
        }

        /// <summary>A page of the site from the seed; "{id}" in its text is the page's id in the path.</summary>
        private IResult SitePage(HttpContext ctx, string path)
        {
            var page = Web["pages"][path];
            string id = ctx.Request.RouteValues["id"]?.ToString();
            var html = new StringBuilder();
            foreach (var text in page["Text"]?.AsArray() ?? new JsonArray())
            {
                html.Append(P(text.GetValue<string>().Replace("{id}", id ?? string.Empty)));
            }
            foreach (var link in page["Links"]?.AsArray() ?? new JsonArray())
            {
                html.Append(A(link["Text"].GetValue<string>(), link["Href"].GetValue<string>()));
            }
            if (page["Survey"]?.GetValue<bool>() == true)
            {
                for (int rating = 1; rating <= 5; rating++)
                {
                    html.Append(A($"{rating} out of 5", $"/{path}/confirmation?rating={rating}"));
                }
            }
            return Html(page["Title"].GetValue<string>(), html.ToString());
        }

        /// <summary>A survey's answer, a rating from 1 to 5, is kept with who gave it.</summary>
        private IResult SurveyAnswer(HttpContext ctx, string path, string rating)
        {
            if (!int.TryParse(rating, out int value) || value < 1 || value > 5)
            {
                return Html("Please choose a rating", P("Choose a rating from 1 to 5.") + A("Back to the survey", "/" + path), 400);
            }
            Store("feedback", new JsonArray()).AsArray().Add(new JsonObject
            {
                ["Survey"] = path,
                ["Rating"] = value,
                ["Email"] = Session(ctx).Email,
                ["At"] = DateTime.UtcNow.ToString("o")
            });
            return Html("Thank you for your feedback", P($"You rated us {value} out of 5."));
        }

        private IResult YourItem(HttpContext ctx, string format)
        {
            var session = Session(ctx);
            var html = new StringBuilder(P(session.Email == null ? "You are sending as a guest." : $"Signed in as {session.Email}."));
            if (!string.IsNullOrEmpty(format))
            {
                var chosen = Format(format);
                if (chosen == null)
                {
                    return Html("Send an item", html + P($"We don't know the format {format}. Choose another."), 404);
                }
                html.Append(P($"Your item: {Text(chosen, "Name")}")).Append(A("Continue", "/hybrid/send/service?format=" + Text(chosen, "Id")));
            }
            html.Append(P("What are you sending?"));
            foreach (var f in Web["formats"].AsArray())
            {
                html.Append(A(Text(f, "Name"), "/hybrid/send/service?format=" + Text(f, "Id")));
            }
            return Html("Send an item", html.ToString());
        }

        private IResult Services(HttpContext ctx, string format)
        {
            Session(ctx);
            var chosen = Format(format);
            if (chosen == null)
            {
                return Html("Choose a service", P($"We don't know the format {format}."), 404);
            }
            var html = new StringBuilder(P($"Services for a {Text(chosen, "Name")}:"));
            foreach (var s in chosen["Services"].AsArray())
            {
                html.Append(A($"{Text(s, "Name")} {Money(s["Price"])}", $"/hybrid/basket/add?format={Text(chosen, "Id")}&service={Text(s, "Id")}"));
            }
            return Html("Choose a service", html.ToString());
        }

        private IResult AddToBasket(HttpContext ctx, string format, string service)
        {
            var chosen = Format(format);
            var s = chosen?["Services"].AsArray().FirstOrDefault(x => Text(x, "Id") == service);
            if (s == null)
            {
                return Html("Choose a service", P("That service is not available for this item."), 404);
            }
            BasketOf(Session(ctx).Key).Add(new JsonObject
            {
                ["Format"] = Text(chosen, "Name"),
                ["Service"] = Text(s, "Name"),
                ["ServiceId"] = Text(s, "Id"),
                ["Price"] = s["Price"].GetValue<decimal>(),
                ["Compensation"] = s["Compensation"].GetValue<decimal>()
            });
            return Results.Redirect("/hybrid/basket");
        }

        private IResult Basket(HttpContext ctx)
        {
            var basket = BasketOf(Session(ctx).Key);
            if (basket.Count == 0)
            {
                return Html("Your basket", P("Your basket is empty.") + A("Send an item", "/hybrid/send/youritem?channel=app"));
            }
            var html = new StringBuilder();
            foreach (var item in basket)
            {
                html.Append(P($"{Text(item, "Format")}, {Text(item, "Service")}: {Money(item["Price"])}"));
            }
            html.Append(P($"Total: {Money(Total(basket))}")).Append(A("Checkout", "/hybrid/payment"));
            return Html("Your basket", html.ToString());
        }

        private IResult Payment(HttpContext ctx)
        {
            var basket = BasketOf(Session(ctx).Key);
            return basket.Count == 0
                ? Results.Redirect("/hybrid/basket")
                : Html("Payment", P($"To pay: {Money(Total(basket))}") + A("Pay now", "/hybrid/payment/thankyou"));
        }

        /// <summary>Paying turns the basket into an order with a reference and an item number per item.</summary>
        private IResult Pay(HttpContext ctx)
        {
            var session = Session(ctx);
            var basket = BasketOf(session.Key);
            if (basket.Count == 0)
            {
                return Html("Nothing to pay", P("Your basket is empty."), 404);
            }
            var orders = Store("orders", new JsonArray()).AsArray();
            string reference = "SO" + (100001 + orders.Count);
            var items = new JsonArray();
            foreach (var item in basket)
            {
                var copy = item.DeepClone().AsObject();
                string number = TrackingNumber((orders.Count + 1) * 1000 + items.Count + 1);
                copy["TrackingNumber"] = number;
                items.Add(copy);
                state.Data["mailPieces"][number] = new JsonObject
                {
                    ["Postcode"] = string.Empty,
                    ["Summary"] = new JsonObject
                    {
                        ["ProductId"] = Text(item, "ServiceId"), ["ProductName"] = Text(item, "Service"), ["StatusDescription"] = "We're expecting it",
                        ["StatusCategory"] = "Expecting it", ["SummaryLine"] = "The sender has told us your item is coming.",
                        ["LastEventCode"] = "EVPRE", ["LastEventName"] = "Sender preparing item"
                    },
                    ["Events"] = new JsonArray(new JsonObject { ["EventCode"] = "EVPRE", ["EventName"] = "Sender preparing item", ["EventDateTime"] = DateTime.Now.ToString("'today-0T'HH:mm") })
                };
            }
            orders.Add(new JsonObject { ["Reference"] = reference, ["Owner"] = session.Key, ["Total"] = Total(basket), ["Items"] = items });
            if (session.Email != null)
            {
                AddToHistory(session.Email, reference, Total(basket), new JsonArray(items.Select((item, i) => (JsonNode)new JsonObject
                {
                    ["ShipmentIdentifier"] = $"{reference}-{i + 1}", ["ShippingServiceIdentifier"] = Text(item, "ServiceId"), ["ShippingServiceName"] = Text(item, "Service"),
                    ["Compensation"] = item["Compensation"]?.DeepClone(), ["LabelExpiresOn"] = DateTime.Now.AddDays(30).ToString("s"),
                    ["Payment"] = new JsonObject { ["Price"] = item["Price"].GetValue<decimal>(), ["Refunds"] = new JsonArray() },
                    ["Packages"] = new JsonArray(new JsonObject { ["TrackingNumber"] = Text(item, "TrackingNumber"), ["PackageFormatIdentifier"] = Text(item, "Format") })
                }).ToArray()), new JsonArray());
            }
            basket.Clear();
            var html = new StringBuilder(P($"Order {reference} is paid."));
            foreach (var item in items)
            {
                html.Append(P($"{Text(item, "Format")}, {Text(item, "Service")}: {Text(item, "TrackingNumber")}"))
                    .Append(Event("Track this item", "TrackAnItem_" + Text(item, "TrackingNumber")));
            }
            html.Append(A("Print your labels", $"/hybrid/labels/{reference}.pdf")).Append(A("Questions? Email us", $"mailto:orders@selvetor.example?subject={reference}"))
                .Append(Event("Send another item", "CloseJourneyCompleteStart")).Append(Event("Back to home", "CloseJourneyCompleteHome"));
            return Html("Thank you", html.ToString());
        }

        /// <summary>An order's labels, one line per item, for its owner only.</summary>
        private IResult Labels(HttpContext ctx, string reference)
        {
            var order = Store("orders", new JsonArray()).AsArray().FirstOrDefault(o => Text(o, "Reference") == reference && Text(o, "Owner") == Session(ctx).Key);
            if (order == null)
            {
                return Html("Labels not found", P($"We can't find order {reference}."), 404);
            }
            var lines = order["Items"].AsArray().Select(i => $"({Text(i, "Service")} {Text(i, "TrackingNumber")}) Tj T*");
            return Results.Bytes(Encoding.ASCII.GetBytes($"%PDF-1.4\n% labels of {reference}\nBT {string.Join(" ", lines)} ET\n%%EOF\n"), "application/pdf");
        }

        /// <summary>Collections are for signed-in users, on the next five working days.</summary>
        private IResult BookCollection(HttpContext ctx)
        {
            string email = Session(ctx).Email;
            if (email == null)
            {
                return Html("Book a collection", P("Sign in to the app to book a collection."), 401);
            }
            var html = new StringBuilder(P($"Signed in as {email}. When shall we collect?"));
            foreach (var day in WorkingDays())
            {
                html.Append(A(day.ToString("dddd d MMMM", CultureInfo.InvariantCulture), "/hybrid/collection/book?date=" + day.ToString("yyyy-MM-dd")));
            }
            html.Append(A("Your collections", "/hybrid/collections")).Append(A("Cancelling a collection", "/help/cancel-collection-charge", true))
                .Append(A("Compare couriers", "https://couriers.example.org/compare", true));
            return Html("Book a collection", html.ToString());
        }

        private IResult Book(HttpContext ctx, string date)
        {
            string email = Session(ctx).Email;
            if (email == null)
            {
                return Html("Book a collection", P("Sign in to the app to book a collection."), 401);
            }
            if (!DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) || !WorkingDays().Contains(day))
            {
                return Html("Book a collection", P("We can't collect on that day. Choose another.") + A("Choose a day", "/hybrid/collection"), 400);
            }
            var collections = Store("collections", new JsonArray()).AsArray();
            string id = "CC" + (500001 + collections.Count);
            collections.Add(new JsonObject { ["CollectionId"] = id, ["Email"] = email, ["Date"] = date, ["Status"] = "Pending" });
            AddToHistory(email, id, 0, new JsonArray(), new JsonArray(new JsonObject
            {
                ["CollectionId"] = id, ["CollectionStatus"] = "Pending", ["CollectionDateTime"] = date, ["Price"] = 0, ["Items"] = new JsonArray()
            }));
            return Results.Redirect("/hybrid/collections/" + id);
        }

        private IResult Collections(HttpContext ctx, string id)
        {
            string email = Session(ctx).Email;
            if (email == null)
            {
                return Html("Your collections", P("Sign in to the app to see your collections."), 401);
            }
            var mine = Store("collections", new JsonArray()).AsArray().Where(c => Text(c, "Email") == email).ToList();
            if (id != null)
            {
                var one = mine.FirstOrDefault(c => string.Equals(Text(c, "CollectionId"), id, StringComparison.OrdinalIgnoreCase));
                return one == null
                    ? Html("Collection not found", P($"We can't find collection {id}."), 404)
                    : Html("Collection " + Text(one, "CollectionId"), P($"Collection on {Text(one, "Date")}: {Text(one, "Status")}") + A("Your collections", "/hybrid/collections"));
            }
            var html = new StringBuilder(mine.Count == 0 ? P("You have no collections booked.") : string.Empty);
            foreach (var c in mine)
            {
                html.Append(A($"{Text(c, "CollectionId")} on {Text(c, "Date")}", "/hybrid/collections/" + Text(c, "CollectionId")));
            }
            html.Append(A("Book a collection", "/hybrid/collection"));
            return Html("Your collections", html.ToString());
        }

        /// <summary>A fee is found by the reference on the card left at the door.</summary>
        private IResult Fee(HttpContext ctx, string reference)
        {
            Session(ctx);
            if (string.IsNullOrWhiteSpace(reference))
            {
                return Html("Pay a fee", P("Enter the reference on the card we left.")
                    + "<form action=\"/hybrid/pay-a-fee\"><input name=\"reference\"><button type=\"submit\">Find the fee</button></form>");
            }
            var fee = Web["fees"][reference.Trim().ToUpperInvariant()];
            if (fee == null)
            {
                return Html("Fee not found", P($"We can't find a fee with reference {reference}."), 404);
            }
            return fee["Paid"]?.GetValue<bool>() == true
                ? Html("Pay a fee", P($"The fee for {reference.ToUpperInvariant()} is already paid."))
                : Html("Pay a fee", P($"{Text(fee, "Reason")}: {Money(fee["Amount"])}") + A("Pay now", "/hybrid/pay-a-fee/payment/thankyou?reference=" + reference.Trim().ToUpperInvariant()));
        }

        private IResult PayFee(HttpContext ctx, string reference)
        {
            Session(ctx);
            var fee = Web["fees"][reference?.Trim().ToUpperInvariant() ?? string.Empty];
            if (fee == null)
            {
                return Html("Fee not found", P($"We can't find a fee with reference {reference}."), 404);
            }
            fee["Paid"] = true;
            return Html("Thank you", P($"The fee for {reference.Trim().ToUpperInvariant()} is paid. We'll deliver your item.") + Event("Back to home", "CloseJourneyCompleteHome"));
        }

        /// <summary>
        /// Who the hybrid page is for. The app's first load carries X-Hybrid-Token (empty for a guest),
        /// which replaces the session cookie; links followed later carry only the cookie. A token the
        /// account endpoints issued and not expired, with a matching X-Email-Address when one is sent,
        /// signs the user in; otherwise the page is for a guest, known by a cookie of its own.
        /// </summary>
        private (string Key, string Email) Session(HttpContext ctx)
        {
            string token;
            if (ctx.Request.Headers.TryGetValue("X-Hybrid-Token", out var header))
            {
                token = header.ToString();
                if (string.IsNullOrEmpty(token))
                {
                    ctx.Response.Cookies.Delete(SessionCookie);
                }
                else
                {
                    ctx.Response.Cookies.Append(SessionCookie, token);
                }
            }
            else
            {
                token = ctx.Request.Cookies[SessionCookie];
            }
            var entry = string.IsNullOrEmpty(token) ? null : state.Data["tokens"]?[token];
            string email = entry != null && DateTime.Parse(Text(entry, "Expires")).ToUniversalTime() > DateTime.UtcNow ? Text(entry, "Email") : null;
            string claimed = ctx.Request.Headers["X-Email-Address"].ToString();
            if (email != null && (string.IsNullOrEmpty(claimed) || string.Equals(claimed, email, StringComparison.OrdinalIgnoreCase)))
            {
                return (email, email);
            }
            string guest = ctx.Request.Cookies[GuestCookie];
            if (string.IsNullOrEmpty(guest))
            {
                guest = Guid.NewGuid().ToString("N");
                ctx.Response.Cookies.Append(GuestCookie, guest);
            }
            return ("guest:" + guest, null);
        }

        /// <summary>A purchase in the user's Purchase history (history.transactions, by e-mail in lower case), newest by its time.</summary>
        private void AddToHistory(string email, string reference, decimal total, JsonArray shipments, JsonArray collections)
        {
            var transactions = state.Data["history"]["transactions"].AsObject();
            (transactions[email.ToLowerInvariant()] ??= new JsonArray()).AsArray().Add(new JsonObject
            {
                ["TransactionIdentifier"] = reference, ["TransactionType"] = "Purchase", ["PaymentCode"] = reference, ["TransactionPaymentEmailAddress"] = email,
                ["CreatedOnLocal"] = DateTime.Now.ToString("s"), ["TotalPrice"] = total, ["Shipments"] = shipments, ["Collections"] = collections, ["StampEnhancements"] = new JsonArray()
            });
        }

        private JsonArray BasketOf(string key)
        {
            var baskets = Store("baskets", new JsonObject()).AsObject();
            return (baskets[key] ??= new JsonArray()).AsArray();
        }

        private JsonNode Store(string name, JsonNode empty) => Web[name] ??= empty;

        private JsonNode Format(string id) => Web["formats"].AsArray()
            .FirstOrDefault(f => string.Equals(Text(f, "Id"), id?.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>A tracked item number: "SE", eight digits and their check digit, "GB".</summary>
        private static string TrackingNumber(int serial)
        {
            string digits = serial.ToString("D8");
            int[] weights = { 8, 6, 4, 2, 3, 5, 9, 7 };
            int check = 11 - digits.Select((d, i) => (d - '0') * weights[i]).Sum() % 11;
            return $"SE{digits}{(check == 10 ? 0 : check == 11 ? 5 : check)}GB";
        }

        private static List<DateTime> WorkingDays()
        {
            var days = new List<DateTime>();
            for (var day = DateTime.Today.AddDays(1); days.Count < 5; day = day.AddDays(1))
            {
                if (day.DayOfWeek != DayOfWeek.Sunday && day.DayOfWeek != DayOfWeek.Saturday)
                {
                    days.Add(day);
                }
            }
            return days;
        }

        private static decimal Total(JsonArray items) => items.Sum(i => i["Price"].GetValue<decimal>());

        private static string Money(JsonNode amount) => Money(amount.GetValue<decimal>());

        private static string Money(decimal amount) => "£" + amount.ToString("0.00", CultureInfo.InvariantCulture);

        private static string Text(JsonNode node, string name) => node?[name]?.ToString();

        private static string P(string text) => "<p>" + WebUtility.HtmlEncode(text) + "</p>";

        private static string A(string text, string href, bool newWindow = false) =>
            $"<p><a href=\"{WebUtility.HtmlEncode(href)}\"{(newWindow ? " target=\"_blank\"" : "")}>{WebUtility.HtmlEncode(text)}</a></p>";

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
