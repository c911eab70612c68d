// Stand-in for the TordaVan payment gateway: only POST /api/Orders, as TordaVanApiClient calls it.
// It picks the first of its own payment instruments that fits the request and creates a PENDING
// order on it; nothing is stored and no payment is taken.
using WelneLor.Models;

var app = WebApplication.CreateBuilder(args).Build();

app.MapPost("/api/Orders", (OrderRequest request, HttpContext context) =>
{
    string? authorization = context.Request.Headers.Authorization;
    if (authorization is not { Length: > 7 } || !authorization.StartsWith("Bearer "))
    {
        return Error(StatusCodes.Status401Unauthorized, "Auth.Unauthorized", "A bearer token is required.");
    }

    string self = $"{context.Request.Scheme}://{context.Request.Host}";
    string type = request.PaymentInstrumentType ?? nameof(PaymentInstrumentTypeCode.Card);
    PaymentInstrumentInfo? instrument = Instruments(self).FirstOrDefault(i =>
        i.Type.Code.ToString().Equals(type, StringComparison.OrdinalIgnoreCase)
        && (request.BankCode == null || i.Bank.Code == request.BankCode)
        && (request.CountryCode == null || i.Country.Code == request.CountryCode));
    if (instrument == null)
    {
        return Error(StatusCodes.Status400BadRequest, "Order.NoAvailablePaymentInstrument", "No payment instrument fits the order.");
    }

    Guid id = Guid.NewGuid();
    DateTime now = DateTime.UtcNow;
    return Results.Json(new Order
    {
        Id = id,
        PayFormUrl = new Uri($"{self}/pay/{id}"),
        CreatedAtUtc = now,
        UpdatedAtUtc = now,
        ExpiresAtUtc = now.AddMinutes(15),
        Status = OrderStatus.Pending,
        ExternalId = request.ExternalId,
        ExternalClientId = request.ExternalClientId,
        RequestedAmount = request.Amount,
        Amount = request.Amount,
        Currency = new CurrencyInfo { Code = request.Currency },
        PaymentInstrument = instrument
    });
});

app.Run();

static IResult Error(int status, string code, string message) => Results.Json(
    new ErrorResponse { Status = status, Errors = [new ApiError { Code = code, Message = message }] },
    statusCode: status);

static PaymentInstrumentInfo[] Instruments(string self)
{
    var russia = new CountryInfo { Id = 1, Code = "RU", Name = "Russia" };
    var card = new PaymentInstrumentType(1, PaymentInstrumentTypeCode.Card, "Card");
    return
    [
        new() { Type = card, Country = russia, Bank = new BankInfo { Id = 1, Code = "ALFA", Name = "Alfa-Bank", CountryId = 1 },
            Card = new CardInfo { HolderName = "Ivan I.", Number = "2200150000000001", Phone = 79990000001, AccountNumber = "40817810000000000001" } },
        new() { Type = card, Country = russia, Bank = new BankInfo { Id = 2, Code = "SBER", Name = "Sberbank", CountryId = 1 },
            Card = new CardInfo { HolderName = "Petr P.", Number = "2202200000000002", Phone = 79990000002 } },
        new() { Type = new PaymentInstrumentType(2, PaymentInstrumentTypeCode.Qr, "QR"), Country = russia,
            Bank = new BankInfo { Id = 3, Code = "TINK", Name = "T-Bank", CountryId = 1 },
            Qr = new QrInfo { Content = "ST00012|Name=T-Bank|PersonalAcc=40817810000000000003", Url = $"{self}/qr/tink.png" } }
    ];
}
