// Stand-in for the pharmacy app's server: an ASP.NET Core minimal API on a loopback port that
// serves the routes of the app's Refit interfaces (BraraRen.ApiClient, ShoppingApi.Client, DebugActions
// and BraraRen.Mobile.Core's identity/ping) and the
// app's plain HTTP calls (browser sign-in, logout, analytics, photo upload, receipts, the bookings
// pages), with the app's own DTOs. State lives in memory, starting from seed.json (and the state file).
//
// Start: dotnet run --project stubs/Backend [-- --urls http://127.0.0.1:PORT] [--Backend:Seed path]
//        [--Backend:Log true] [--Backend:State file] [--Backend:Parent pid]
//        (default http://127.0.0.1:5127; ASPNETCORE_URLS also works; State: the file that keeps the state across
//        restarts, read at start if present, written after each change; Parent: exit when that process ends)
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using BraraRen.ApiClient;
using BraraRen.Backend;
using BraraRen.Backend.Api;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls("http://127.0.0.1:5127");
builder.Logging.ClearProviders();
if (builder.Configuration["Backend:Log"] == "true")
    builder.Logging.AddConsole(o => o.LogToStandardErrorThreshold = LogLevel.Trace);

var state = State.Load(builder.Configuration["Backend:Seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
if (builder.Configuration["Backend:State"] is { Length: > 0 } stateFile) state.KeepIn(stateFile);
var app = builder.Build();

// The app joins some paths to a base address that ends in "/": "//upload-order-item-image".
app.Use((ctx, next) =>
{
    if (ctx.Request.Path.Value?.StartsWith("//") == true) ctx.Request.Path = "/" + ctx.Request.Path.Value.TrimStart('/');
    return next();
});
app.UseRouting();

var versions = new AppVersionApi(state);
var health = new HealthProgramApi(state);
var catalogue = new Catalogue(state);
var orders = new Orders(state, catalogue);
var shop = new ShopApi(catalogue, orders);
var medication = new MedicationApi(state);
foreach (var (api, handlers) in new (Type, object)[]
{
    (typeof(IAppVersionApi), versions), (typeof(IAuthApi), new AuthApi(state)), (typeof(ILoginApi), new LoginApi(state)),
    (typeof(IAccountApi), new AccountApi(state)), (typeof(IUserApi), new UserApi(state, new Dashboards(state, catalogue, versions, health))),
    (typeof(IDynamicValueApi), new DynamicValueApi(state)), (typeof(IFeatureApi), new FeatureApi(state)), (typeof(INewFeaturesApi), new NewFeaturesApi(state)),
    (typeof(IAddressApi), new AddressApi(state)), (typeof(ICustomerConsentSettingsApi), new ConsentSettingsApi()), (typeof(ICustomerPreferenceApi), new PreferenceApi()),
    (typeof(IPrescriptionApi), new PrescriptionApi()), (typeof(ITokenLookupApi), new TokenLookupApi(state)),
    (typeof(IMedicationApi), medication), (typeof(INdssApi), medication), (typeof(IActiveScriptListApi), new ActiveScriptListApi(state)),
    (typeof(IStoreLookupApi), new StoreLookupApi(state)), (typeof(IProductApi), new ProductApi(catalogue)),
    (typeof(ShoppingApi.Client.IShoppingApi), shop), (typeof(IOrderApi), new OrderApi(state, catalogue, orders, shop)),
    (typeof(IMessagingApi), new MessagingApi(state)), (typeof(IOfferApi), new OfferApi(state)), (typeof(IRewardsApi), new RewardsApi()),
    (typeof(IHealthProgramApi), health), (typeof(IBookingsApi), new BookingsApi()),
    (typeof(DebugActions.ApiClient.IDebugActionsApi), new DebugActionsApi(state)),
})
{
    Wire.Map(app, api, handlers, state);
}

// A route outside the Refit interfaces: the handler gets the caller (or null) and the request.
// The body is read before the handler runs (under the state's lock).
void Plain(string method, string path, Func<Caller, HttpContext, object> handler) =>
    app.MapMethods(path, new[] { method }, async ctx =>
    {
        if (ctx.Request.HasFormContentType) await ctx.Request.ReadFormAsync();
        else ctx.Items["body"] = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
        await Wire.Answer(ctx, state, typeof(object), caller => new object[] { caller }, args => handler((Caller)args[0], ctx));
    });

Customer Required(Caller caller) => caller?.Customer ?? throw new ApiError(401, "Sign in first");

CustomerApi.Shared.DTO.CustomerBookingDTO Booking(HttpContext ctx) => state.Customers.SelectMany(c => c.Bookings).FirstOrDefault(x => x.BookingId == ctx.Request.RouteValues["id"]?.ToString()) ?? throw new ApiError(404, "No such booking");

string Form(HttpContext ctx, string name) => ctx.Request.HasFormContentType ? ctx.Request.Form[name].ToString() : null;

JsonElement Body(HttpContext ctx)
{
    var text = ctx.Items["body"] as string;
    try { return JsonDocument.Parse(string.IsNullOrWhiteSpace(text) ? "{}" : text).RootElement; }
    catch (JsonException) { throw new ApiError(400, "The body is not JSON"); }
}

// Sign-in: the app's browser opens this page with the key it made; the stand-in signs the seed's
// customer in at once and redirects to the app's callback with a token and the subject.
Plain("GET", "/idp/login-with-key", (_, ctx) =>
{
    var customer = state.Customers.First(c => c.Id == state.Seed.Customer.Id);
    var session = state.Auth.Start(customer.Id, ctx.Request.Query["public_key_id"], ctx.Request.Query["public_key"]);
    return Results.Redirect($"brararen://sign-in-callback?key={Uri.EscapeDataString(session.Token)}&sub={Uri.EscapeDataString(customer.Id)}");
});

// The app sends logout without an Authorization header; a valid one ends that session.
Plain("POST", "/idp/logout", (caller, _) =>
{
    if (caller != null) state.Auth.End(caller.Session);
    return Results.Json(new { }, Wire.Json);
});

Plain("POST", "/submit-analytics", (_, ctx) =>
{
    var body = Body(ctx);
    if (body.ValueKind == JsonValueKind.Object && body.TryGetProperty("events", out var events) && events.ValueKind == JsonValueKind.Array)
        foreach (var e in events.EnumerateArray())
            state.Analytics.Add(e.TryGetProperty("name", out var n) ? n.GetString() : "?");
    if (state.Analytics.Count > 1000) state.Analytics.RemoveRange(0, state.Analytics.Count - 1000);
    return Results.Json(new { received = state.Analytics.Count }, Wire.Json);
});

// Photo scripts: multipart with a "data" part ({OrderId, StoreId}) and "image" parts.
Plain("POST", "/upload-order-item-image", (caller, ctx) =>
{
    Required(caller);
    if (!ctx.Request.HasFormContentType) throw new ApiError(400, "Expected multipart form data");
    var form = ctx.Request.Form;
    var data = form.Files.GetFile("data") is { } file ? JsonDocument.Parse(file.OpenReadStream()).RootElement : JsonDocument.Parse(form["data"].FirstOrDefault() ?? "{}").RootElement;
    var orderId = data.EnumerateObject().FirstOrDefault(p => p.Name.Equals("OrderId", StringComparison.OrdinalIgnoreCase)).Value.ToString();
    var order = orders.Get(string.IsNullOrEmpty(orderId) ? throw new ApiError(400, "OrderId is required") : orderId, null, caller);
    var images = form.Files.Where(f => f.Name == "image").ToList();
    if (images.Count == 0) throw new ApiError(400, "No image");
    if (!state.OrderImages.TryGetValue(order.OrderId, out var list)) state.OrderImages[order.OrderId] = list = new();
    list.AddRange(images.Select(f => (f.FileName, f.Length)));
    return Results.Json(new { orderId = order.OrderId, images = list.Count }, Wire.Json);
});

// BraraRen.Mobile.Core's identity API (ILocalUserAccountApi): the stand-in applies a username change at once.
Plain("PUT", "/v2/localUserAccounts/connect/requestChangeUsername", (caller, ctx) =>
{
    var customer = Required(caller);
    var username = Body(ctx).TryGetProperty("username", out var u) ? u.GetString()?.Trim() : null;
    if (string.IsNullOrEmpty(username) || !username.Contains('@')) throw new ApiError(400, "A username is an email address");
    if (state.Customers.Any(c => c != customer && string.Equals(c.Email, username, StringComparison.OrdinalIgnoreCase))) throw new ApiError(409, "That email is taken");
    customer.Email = username;
    return Results.Ok();
});
Plain("PUT", "/v2/localUserAccounts/connect/requestChangePassword", (caller, ctx) =>
{
    var customer = Required(caller);
    if (customer.Amr != "pwd") throw new ApiError(409, "This account has no password");
    return Results.Ok();
});

Plain("POST", "/ping", (_, ctx) => Results.Json(new { host = ctx.Request.Host.ToString(), instant = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), version = "stand-in" }, Wire.Json));

// In-store purchases carry a digital receipt URL on this server; the PDF is made from the purchase.
Plain("GET", "/digital-receipts/{id}.pdf", (_, ctx) =>
{
    var id = ctx.Request.RouteValues["id"]?.ToString();
    var (customer, purchase) = state.Customers.SelectMany(c => c.Purchases.Select(p => (c, p))).FirstOrDefault(x => x.p.PurchaseId == id);
    if (purchase == null) throw new ApiError(404, "No such receipt");
    return Results.File(Pdf.Of($"{purchase.StoreName} - receipt {purchase.OrderNumber ?? purchase.PurchaseId}", $"{purchase.PurchasedAt:dd/MM/yyyy HH:mm}  {customer.Name}", string.Format(new System.Globalization.CultureInfo("en-AU"), "Total {0:C}", purchase.Total)), "application/pdf");
});

// The bookings site of BookingsLandingUrl: pick an appointment; done pages match BookingsCompletedRegex.
Plain("GET", "/bookings", (_, ctx) => Html("Book an appointment",
    $"<form method='post' action='/bookings'><select name='type'>{string.Join("", Pages.AppointmentTypes.Select(t => $"<option>{t}</option>"))}</select>" +
    $"<select name='store'>{string.Join("", state.Seed.Stores.Select(s => $"<option value='{s.StoreId}'>{WebUtility.HtmlEncode(s.StoreName)}</option>"))}</select>" +
    "<input name='at' type='datetime-local'/><input name='email' type='email' placeholder='Email'/><input name='name' placeholder='Who is it for'/>" +
    "<div class='brararen-signup'>Get the app to manage your bookings</div><button>Book</button></form>"));
Plain("POST", "/bookings", (caller, ctx) =>
{
    var email = Form(ctx, "email");
    var customer = caller?.Customer ?? state.Customers.FirstOrDefault(c => string.Equals(c.Email, email, StringComparison.OrdinalIgnoreCase) || string.Equals(c.Metadata.ContactEmail, email, StringComparison.OrdinalIgnoreCase))
        ?? throw new ApiError(404, "No customer has that email");
    if (!DateTimeOffset.TryParse(Form(ctx, "at"), out var at) || at < DateTimeOffset.Now) throw new ApiError(400, "Choose a time in the future");
    var type = Pages.AppointmentTypes.Contains(Form(ctx, "type")) ? Form(ctx, "type") : throw new ApiError(400, "Choose an appointment");
    var id = state.NewId("bk");
    customer.Bookings.Add(new CustomerApi.Shared.DTO.CustomerBookingDTO
    {
        BookingId = id, Status = "scheduled", BookingAppointmentName = type, BookingAppointmentAt = at, BookingFor = string.IsNullOrWhiteSpace(Form(ctx, "name")) ? customer.Name : Form(ctx, "name"),
        StoreName = state.StoreOrThrow(Form(ctx, "store")).StoreName, BookingManagementUrl = "{self}/bookings/" + id,
    });
    return Results.Redirect($"/bookings/done?booking={id}");
});
Plain("GET", "/bookings/done", (_, ctx) => Html("Booked", $"<p>Your booking {WebUtility.HtmlEncode(ctx.Request.Query["booking"])} is confirmed.</p>"));
Plain("GET", "/bookings/{id}", (_, ctx) =>
{
    var b = Booking(ctx);
    return Html(b.BookingAppointmentName, $"<p>{b.BookingAppointmentAt:dd/MM/yyyy HH:mm} at {WebUtility.HtmlEncode(b.StoreName)} for {WebUtility.HtmlEncode(b.BookingFor)}: {b.Status}</p>" +
        (b.Status == "cancelled" ? "" : $"<form method='post' action='/bookings/{b.BookingId}/cancel'><button>Cancel booking</button></form>"));
});
Plain("POST", "/bookings/{id}/cancel", (_, ctx) =>
{
    var b = Booking(ctx);
    b.Status = "cancelled";
    return Results.Redirect($"/bookings/{b.BookingId}");
});

static IResult Html(string title, string body) => Results.Content($"<!doctype html><html><head><title>{WebUtility.HtmlEncode(title)}</title></head><body><h1>{WebUtility.HtmlEncode(title)}</h1>{body}</body></html>", "text/html");

if (args.Contains("--routes"))
{
    Console.Error.WriteLine(string.Join(Environment.NewLine, Wire.Served.Prepend("Served:")));
    Console.Error.WriteLine(string.Join(Environment.NewLine, Wire.Unserved.Prepend("Not served:")));
}
// Started by a device: it ends with its device, however that ends.
if (int.TryParse(builder.Configuration["Backend:Parent"], out var parentId))
    _ = Task.Run(async () =>
    {
        while (true)
        {
            try { using var parent = System.Diagnostics.Process.GetProcessById(parentId); if (parent.HasExited) break; }
            catch (ArgumentException) { break; }
            await Task.Delay(500);
        }
        Environment.Exit(0);
    });
app.Run();

static class Pages
{
    public static readonly string[] AppointmentTypes = { "Flu vaccination", "Medication review", "Blood pressure check" };
}

/// <summary>A one-page PDF with a few lines of text (Helvetica), enough for a receipt.</summary>
static class Pdf
{
    public static byte[] Of(params string[] lines)
    {
        static string Esc(string s) => s.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
        var text = "BT /F1 14 Tf 50 780 Td " + string.Join(" 0 -22 Td ", lines.Select(l => $"({Esc(l)}) Tj")) + " ET";
        var objects = new[]
        {
            "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
            $"<< /Length {Encoding.ASCII.GetByteCount(text)} >>\nstream\n{text}\nendstream", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
        };
        var pdf = new StringBuilder("%PDF-1.4\n");
        var offsets = new int[objects.Length];
        for (var i = 0; i < objects.Length; i++)
        {
            offsets[i] = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
        }
        var xref = Encoding.ASCII.GetByteCount(pdf.ToString());
        pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
        foreach (var o in offsets) pdf.Append($"{o:D10} 00000 n \n");
        pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
        return Encoding.ASCII.GetBytes(pdf.ToString());
    }
}
