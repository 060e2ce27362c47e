// Stand-in for the purchase history back end: orders by page, shipment labels (PDF) and QR codes (PNG),
// refunds, collection cancelling, proof-of-posting history and certificates (PDF), computed from
// data.json ("history") and from what earlier requests stored (refunds, cancelled collections), and the
// web page that moves an order's collection to another day.
using System.Globalization;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using ZXing;
using ZXing.QrCode;

namespace SelveTor.StandInServer.Endpoints
{
    public sealed class HistoryEndpoints : IEndpoints
    {
        private static readonly string[] FinalCollectionStatuses = { "Collected", "Cancelled", "Pending", "Processing" };

        private ServerState state;

        private JsonObject History => state.Data["history"].AsObject();

        public void Map(WebApplication app, ServerState state)
        {
            this.state = state;
            app.MapGet("/sendanitem/v1/transactions", (HttpContext ctx, int? page) => Signed(ctx, email => Transactions(email, Math.Max(page ?? 1, 1))));
            app.MapGet("/sendanitem/v1/shipments/labels", (HttpContext ctx, string ids) => Signed(ctx, email => Labels(email, ids)));
            app.MapGet("/sendanitem/v1/shipments/qrcodes", (HttpContext ctx, string ids) => Signed(ctx, email => QRCodes(email, ids)));
            app.MapGet("/sendanitem/v1/refunds/reasons", (HttpContext ctx) => Signed(ctx, email => Results.Json(new JsonObject { ["RefundReasons"] = History["refundReasons"].DeepClone() })));
            app.MapPost("/sendanitem/v1/refunds", (HttpContext ctx, JsonObject body) => Signed(ctx, email => Refund(email, body)));
            app.MapPost("/collections/v1/{id}/cancel", (HttpContext ctx, string id) => Signed(ctx, email => Cancel(email, id)));
            app.MapGet("/proofofposting/v1/history", (HttpContext ctx) => Signed(ctx, email => Results.Json(new JsonArray(Postings(email).Select(Entry).ToArray()))));
            app.MapGet("/proofofposting/v1/epop/{id}", (HttpContext ctx, string id) => Signed(ctx, email => Certificate(email, id, null)));
            app.MapPost("/proofofposting/v1/epop/{id}", (HttpContext ctx, string id, JsonObject body) => Signed(ctx, email => Certificate(email, id, Text(body, "Barcode2DData") ?? string.Empty)));
            app.MapGet("/hybrid/collection/amend", (HttpContext ctx, string transactionId, string s) => Page(ctx, s, (email, key) => AmendPage(email, key, transactionId)));
            app.MapGet("/hybrid/collection/amend/{id}", (HttpContext ctx, string id, string date, string s) => Page(ctx, s, (email, key) => Amend(email, id, date)));
        }

        /// <summary>
        /// A web page for the user of the app's X-Hybrid-Token (an access token) on the first load; its
        /// links carry a page session key (s) instead, as a followed link sends no header.
        /// </summary>
        private IResult Page(HttpContext ctx, string key, Func<string, string, IResult> page)
        {
            lock (state.Lock)
            {
                var sessions = (History["pageSessions"] ??= new JsonObject()).AsObject();
                string email = key != null ? Text(sessions, key) : null;
                var token = email == null ? state.Data["tokens"]?[ctx.Request.Headers["X-Hybrid-Token"].ToString()] : null;
                if (token != null && DateTime.Parse(Text(token, "Expires"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime() > DateTime.UtcNow)
                {
                    email = Text(token, "Email").ToLowerInvariant();
                    key = Convert.ToHexString(RandomNumberGenerator.GetBytes(12));
                    sessions[key] = email;
                }
                return email == null ? Html("Please log in", P("Log in to the app to change your collection."), 401) : page(email, key);
            }
        }

        /// <summary>The order's collections that can still change, each with the next five weekdays to move it to.</summary>
        private IResult AmendPage(string email, string key, string transactionId)
        {
            var order = Orders(email).FirstOrDefault(t => Text(t, "TransactionIdentifier") == transactionId);
            var collections = (order?["Collections"] as JsonArray)?.OfType<JsonObject>().Where(CanChange).ToList() ?? new List<JsonObject>();
            if (collections.Count == 0)
            {
                return Html("Amend collection", P("There is no collection on this order that can be changed."), 404);
            }
            var html = new StringBuilder();
            foreach (var c in collections)
            {
                html.Append(P($"Collection {Text(c, "CollectionId")} on {CollectionDate(c).ToString("dddd d MMMM", CultureInfo.InvariantCulture)}"));
                var day = DateTime.Today;
                for (int n = 0; n < 5;)
                {
                    day = day.AddDays(1);
                    if (day.DayOfWeek != DayOfWeek.Saturday && day.DayOfWeek != DayOfWeek.Sunday && day != CollectionDate(c).Date)
                    {
                        n++;
                        html.Append(A(day.ToString("dddd d MMMM", CultureInfo.InvariantCulture), $"/hybrid/collection/amend/{Text(c, "CollectionId")}?date={day:yyyy-MM-dd}&s={key}"));
                    }
                }
            }
            return Html("Amend collection", html.ToString());
        }

        private IResult Amend(string email, string id, string date)
        {
            var collection = Collections(email).FirstOrDefault(c => Text(c, "CollectionId") == id);
            if (collection == null || !CanChange(collection))
            {
                return Html("Amend collection", P("This collection can no longer be changed."), 409);
            }
            if (!DateTime.TryParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) || day <= DateTime.Today || day.DayOfWeek is DayOfWeek.Saturday or DayOfWeek.Sunday)
            {
                return Html("Amend collection", P("Please choose a weekday after today."), 400);
            }
            collection["CollectionDateTime"] = day.Add(CollectionDate(collection).TimeOfDay).ToString("s");
            return Html("Collection amended", P($"We'll collect on {day.ToString("dddd d MMMM", CultureInfo.InvariantCulture)}."));
        }

        private static bool CanChange(JsonObject collection) =>
            !FinalCollectionStatuses.Contains(Text(collection, "CollectionStatus")) && DateTime.Now < CollectionDate(collection).Date;

        private static string P(string text) => "<p>" + WebUtility.HtmlEncode(text) + "</p>";

        private static string A(string text, string href) => $"<p><a href=\"{WebUtility.HtmlEncode(href)}\">{WebUtility.HtmlEncode(text)}</a></p>";

        private static IResult Html(string title, string body, int status = 200)
        {
            string t = WebUtility.HtmlEncode(title);
            return Results.Content($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{t}</title></head><body><h1>{t}</h1>{body}</body></html>",
                "text/html; charset=utf-8", Encoding.UTF8, status);
        }

        /// <summary>Answers for the account the bearer token was issued to; 401 without a valid one.</summary>
        private IResult Signed(HttpContext ctx, Func<string, IResult> answer)
        {
            string header = ctx.Request.Headers.Authorization.ToString();
            lock (state.Lock)
            {
                var entry = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? state.Data["tokens"]?[header[7..].Trim()] : null;
                bool valid = entry != null && DateTime.Parse(Text(entry, "Expires"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime() > DateTime.UtcNow;
                return valid ? answer(Text(entry, "Email").ToLowerInvariant()) : Error(401, "E0401", "Token is invalid");
            }
        }

        private IEnumerable<JsonObject> Orders(string email) => (History["transactions"]?[email] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>();

        private IEnumerable<JsonObject> Shipments(string email) => Orders(email).SelectMany(t => (t["Shipments"] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>());

        private IEnumerable<JsonObject> Collections(string email) => Orders(email).SelectMany(t => (t["Collections"] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>());

        private IEnumerable<JsonObject> Postings(string email) =>
            ((History["proofsOfPosting"]?[email] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>()).OrderByDescending(p => Text(p, "PostedOn"));

        /// <summary>Newest first, pageSize a page; pages count from 1.</summary>
        private IResult Transactions(string email, int page)
        {
            int size = History["pageSize"].GetValue<int>();
            var all = Orders(email).OrderByDescending(t => Text(t, "CreatedOnLocal")).ToList();
            var items = all.Skip((page - 1) * size).Take(size).Select(Shown).ToArray();
            return Results.Json(new JsonObject
            {
                ["Page"] = page,
                ["TotalPages"] = Math.Max(1, (all.Count + size - 1) / size),
                ["Transactions"] = new JsonArray(items)
            });
        }

        /// <summary>An order as the app gets it: labels marked expired from their expiry date, collection dates of today's calendar.</summary>
        private static JsonNode Shown(JsonObject transaction)
        {
            var copy = transaction.DeepClone().AsObject();
            foreach (var shipment in (copy["Shipments"] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
            {
                shipment["expired"] = IsExpired(shipment);
                shipment.Remove("LabelExpiresOn");
            }
            foreach (var collection in (copy["Collections"] as JsonArray)?.OfType<JsonObject>() ?? Enumerable.Empty<JsonObject>())
            {
                collection["CollectionDateTime"] = CollectionDate(collection).ToString("s");
            }
            return copy;
        }

        private static bool IsExpired(JsonObject shipment) => DateTime.Parse(Text(shipment, "LabelExpiresOn"), CultureInfo.InvariantCulture) < DateTime.Now;

        private static bool IsRefunded(JsonObject shipment) => (shipment["Payment"]?["Refunds"] as JsonArray)?.Count > 0;

        private static JsonNode Package(JsonObject shipment) => (shipment["Packages"] as JsonArray)?.FirstOrDefault();

        private static string TrackingNumber(JsonObject shipment) => Text(Package(shipment), "TrackingNumber");

        /// <summary>"today+3T09:00" in the seed is a date of today's calendar.</summary>
        private static DateTime CollectionDate(JsonObject collection)
        {
            string value = Text(collection, "CollectionDateTime");
            var m = Regex.Match(value, "^today([+-]\\d+)?(T\\d\\d:\\d\\d)?$");
            return m.Success
                ? DateTime.Today.AddDays(m.Groups[1].Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) : 0) + (m.Groups[2].Success ? TimeSpan.Parse(m.Groups[2].Value[1..], CultureInfo.InvariantCulture) : TimeSpan.Zero)
                : DateTime.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The caller's usable shipments of the ids (separated by ';'), or the error that stops the
        /// answer. Refunded ones are left out (an order's labels are asked for with all its unexpired
        /// ids), unless nothing else is left.
        /// </summary>
        private (List<JsonObject> shipments, IResult error) Find(string email, string ids)
        {
            var found = new List<JsonObject>();
            bool refunded = false;
            foreach (string id in (ids ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                var shipment = Shipments(email).FirstOrDefault(s => Text(s, "ShipmentIdentifier") == id);
                if (shipment == null)
                {
                    return (null, Error(404, "E0404", "We couldn't find this item in your purchases."));
                }
                if (IsExpired(shipment))
                {
                    return (null, Error(409, "E0409", "The label for this item can no longer be used."));
                }
                refunded |= IsRefunded(shipment);
                if (!IsRefunded(shipment))
                {
                    found.Add(shipment);
                }
            }
            return found.Count > 0 ? (found, null)
                : refunded ? (null, Error(409, "E0409", "The label for this item can no longer be used.")) : (null, Error(400, "E0400", "No item was given."));
        }

        private IResult Labels(string email, string ids)
        {
            var (shipments, error) = Find(email, ids);
            if (error != null)
            {
                return error;
            }
            var pages = shipments.Select(s => new[] { "Shipping label", Text(s, "ShippingServiceName"), "Shipment " + Text(s, "ShipmentIdentifier"),
                    TrackingNumber(s) is string tn ? "Tracking number " + tn : "Indicia " + Text(Package(s), "IndiciaId"), "", "To:" }
                .Concat(AddressLines(s["Recipient"]?["Address"])).Concat(new[] { "", "From:" }).Concat(AddressLines(s["Sender"]?["Address"])).ToArray());
            return Results.Json(new JsonObject { ["Label"] = Convert.ToBase64String(Pdf(pages)) });
        }

        private IResult QRCodes(string email, string ids)
        {
            var (shipments, error) = Find(email, ids);
            if (error != null)
            {
                return error;
            }
            if (shipments.Any(s => TrackingNumber(s) == null))
            {
                return Error(409, "E0409", "There is no QR code for an untracked item.");
            }
            var codes = shipments.Select(s => (JsonNode)new JsonObject
            {
                ["ShipmentIdentifier"] = Text(s, "ShipmentIdentifier"),
                ["QRCode"] = Convert.ToBase64String(QRCodePng(Text(s, "ShipmentIdentifier")))
            });
            return Results.Json(new JsonObject { ["QRCodes"] = new JsonArray(codes.ToArray()) });
        }

        /// <summary>Stores the refund on the shipment (and cancels the collection named with it).</summary>
        private IResult Refund(string email, JsonObject body)
        {
            var shipment = Shipments(email).FirstOrDefault(s => Text(s, "ShipmentIdentifier") == Text(body, "ShipmentIdentifier"));
            if (shipment == null)
            {
                return Error(404, "E0404", "We couldn't find this item in your purchases.");
            }
            if (IsRefunded(shipment))
            {
                return Error(409, "E0409", "A refund has already been requested for this item.");
            }
            if (IsExpired(shipment))
            {
                return Error(409, "E0409", "This label has expired and can no longer be refunded.");
            }
            if (!History["refundReasons"].AsArray().Any(r => Text(r, "Code") == Text(body, "ReasonCode")))
            {
                return Error(400, "E0400", "Please select a reason for this refund request.");
            }
            if (!string.IsNullOrEmpty(Text(body, "CollectionId")) && Collections(email).FirstOrDefault(c => Text(c, "CollectionId") == Text(body, "CollectionId")) is JsonObject collection)
            {
                collection["CollectionStatus"] = "Cancelled";
            }
            var refund = new JsonObject { ["RequestedOn"] = DateTime.Now.ToString("s"), ["ReasonCode"] = Text(body, "ReasonCode") };
            var payment = (shipment["Payment"] ??= new JsonObject()).AsObject();
            ((payment["Refunds"] ??= new JsonArray()).AsArray()).Add(refund);
            return Results.Json(refund.DeepClone());
        }

        private IResult Cancel(string email, string id)
        {
            var collection = Collections(email).FirstOrDefault(c => Text(c, "CollectionId") == id);
            if (collection == null)
            {
                return Error(404, "E0404", "We couldn't find this collection.");
            }
            if (!CanChange(collection))
            {
                return Error(409, "E0409", "This collection can no longer be cancelled.");
            }
            collection["CollectionStatus"] = "Cancelled";
            return Results.Json(new JsonObject { ["CollectionId"] = id, ["CollectionStatus"] = "Cancelled" });
        }

        private static JsonNode Entry(JsonObject posting) => new JsonObject
        {
            ["MailPieceId"] = Text(posting, "MailPieceId"),
            ["Label2DBarcode"] = Text(posting, "Label2DBarcode"),
            ["ServiceName"] = Text(posting, "ServiceName"),
            ["PostedOn"] = Text(posting, "PostedOn")
        };

        /// <summary>
        /// The certificate of one of the caller's postings. Postings made without a counter record
        /// (those with a 2D barcode) are asked for with the barcode's data, which must match.
        /// </summary>
        private IResult Certificate(string email, string id, string barcodeData)
        {
            var posting = Postings(email).FirstOrDefault(p => string.Equals(Text(p, "MailPieceId"), id, StringComparison.OrdinalIgnoreCase));
            if (posting == null)
            {
                return Error(404, "E0404", "We couldn't find a proof of posting for this item.");
            }
            string label2D = Text(posting, "Label2DBarcode");
            if (!string.IsNullOrEmpty(label2D) && barcodeData != BarcodeData(label2D))
            {
                return Error(400, "E0400", "The label's barcode doesn't match this item.");
            }
            var lines = new List<string>
            {
                "Certificate of posting", "", "Reference " + Text(posting, "MailPieceId"), "Service " + Text(posting, "ServiceName"),
                "Posted " + DateTime.Parse(Text(posting, "PostedOn"), CultureInfo.InvariantCulture).ToString("d MMMM yyyy, HH:mm", CultureInfo.InvariantCulture),
                "At " + Text(posting, "PostOffice")
            };
            if (!string.IsNullOrEmpty(label2D))
            {
                lines.Add("Label data " + barcodeData);
            }
            return Results.Json(new JsonObject { ["ReferenceNumber"] = Text(posting, "MailPieceId"), ["PdfBytes"] = Convert.ToBase64String(Pdf(new[] { lines.ToArray() })) });
        }

        /// <summary>The fields of a 2D barcode (split by control characters), trimmed and joined with '|', as the app sends them.</summary>
        private static string BarcodeData(string label2D) =>
            string.Join("|", Regex.Split(label2D, "\\p{Cc}").Select(x => x.Trim()).Where(x => x.Length > 0));

        private static IEnumerable<string> AddressLines(JsonNode address) =>
            new[] { $"{Text(address, "FirstName")} {Text(address, "LastName")}".Trim(), Text(address, "AddressLine1"), Text(address, "AddressLine2"), Text(address, "Town"), Text(address, "Postcode") }
                .Where(x => !string.IsNullOrWhiteSpace(x));

        /// <summary>A plain PDF: one page of text lines (Helvetica) per entry.</summary>
        private static byte[] Pdf(IEnumerable<string[]> pages)
        {
            var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            var kids = new List<string>();
            foreach (var page in pages)
            {
                var text = new StringBuilder("BT /F1 14 Tf 16 TL 50 790 Td ");
                foreach (var line in page)
                {
                    text.Append('(').Append((line ?? string.Empty).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") ' ");
                }
                text.Append("ET");
                objects.Add($"<< /Length {Encoding.Latin1.GetByteCount(text.ToString())} >>\nstream\n{text}\nendstream");
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count} 0 R >>");
                kids.Add($"{objects.Count} 0 R");
            }
            objects[1] = $"<< /Type /Pages /Kids [{string.Join(" ", kids)}] /Count {kids.Count} >>";
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = Encoding.Latin1.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.Latin1.GetBytes(pdf.ToString());
        }

        /// <summary>A greyscale PNG of the QR code of the text, made with ZXing.</summary>
        private static byte[] QRCodePng(string text)
        {
            var matrix = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, 200, 200);
            using var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                for (int y = 0; y < matrix.Height; y++)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < matrix.Width; x++)
                    {
                        z.WriteByte(matrix[x, y] ? (byte)0 : (byte)255);
                    }
                }
            }
            using var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(matrix.Width)).CopyTo(header, 0);
            BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(matrix.Height)).CopyTo(header, 4);
            header[8] = 8;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            png.Write(BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(data.Length)));
            png.Write(typed);
            png.Write(BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(~crc)));
        }

        private static string Text(JsonNode node, string key) => node?[key]?.ToString();

        private static IResult Error(int status, string code, string message) =>
            Results.Json(new JsonObject { ["ErrorCode"] = code, ["Message"] = message }, statusCode: status);
    }
}
