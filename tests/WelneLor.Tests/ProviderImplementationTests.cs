/*
 * Drives the adapter through TestHost as a host would. Each test builds a fresh container whose
 * HTTP traffic ends in a GatewayHandler with a canned answer, then calls ExecuteAsync or
 * HandleCallbackAsync. It checks the mapped result, the request that went out and the log records.
 * Order wraps an instrument fragment into a gateway order, and Callback builds a body whose
 * ExternalId carries the attempt id. The tests lean on TestHost's settings, where only
 * tordavan_card is configured and only ALFA has a bank mapping.
 */
using System.Net;
using Microsoft.Extensions.Logging;
using SYRENO.Finance;
using SYRENO.ShardController.ProviderAdapter.Enums;
using SYRENO.ShardController.ProviderAdapter.Models;
using SYRENO.ShardController.ProviderAdapter.Models.Callback;
using SYRENO.ShardController.ProviderAdapter.Models.ProviderAction.PaymentDetails;
using SYRENO.Types.Codes;

namespace WelneLor.Tests;

public class ProviderImplementationTests
{
    private const string OrderId = "3f2c1a9e-7b1d-4c55-9a0e-2d4f6b8c0e11";
    /// <summary>
    /// Bank ALFA is the one mapped in TestHost, and the card carries a phone but no qr, so card and
    /// phone details are expected and qr is not.
    /// </summary>
    private const string CardInstrument = """{"bank":{"code":"ALFA"},"card":{"holderName":"Ivan I.","number":"2200000000000001","phone":79990000001}}""";
    private static readonly DateTime Expiry = new(2026, 12, 13, 21, 30, 0, DateTimeKind.Utc);

    /// <summary>
    /// $$ makes single braces literal JSON and double braces interpolate; the amount 1500.50 and
    /// RUB agree with Request, so the quote check compares like with like.
    /// </summary>
    private static string Order(string instrument) => $$"""
        {"id":"{{OrderId}}","payFormUrl":"{{TestHost.GatewayAddress}}/pay/{{OrderId}}","expiresAtUtc":"2026-12-13T21:30:00Z",
         "status":{"id":1,"code":"PENDING","name":"Pending"},"amount":1500.50,"currency":{"code":"RUB"},"paymentInstrument":{{instrument}}}
        """;

    private static ExecuteRequest Request(string paymentMethod, Guid attemptId = default) => new()
    {
        PaymentMethodCode = new PaymentMethodCode(paymentMethod),
        RequestedAmount = Money.FromMajor(1500.50m, CurrencyCode.Create("RUB").Value),
        AttemptId = attemptId,
        ClientInfo = new ClientInfo { ClientId = "client-1" }
    };

    /// <summary>
    /// Callbacks use PascalCase names and Status Id 3 whatever the code. The expected event types
    /// show the status is told apart by Code, and ExternalId holds the text parsed back into
    /// AttemptId.
    /// </summary>
    private static ProviderCallbackContext Callback(string status, string externalId) => new()
    {
        Body = $$"""
            {"Event":"ORDER_{{status}}","Timestamp":"2026-12-13T21:10:00Z",
             "Order":{"Id":"{{OrderId}}","ExternalId":"{{externalId}}","Status":{"Id":3,"Code":"{{status}}","Name":"{{status}}"} } }
            """
    };

    [Fact]
    public async Task PendingCardOrderIsAcceptedWithRedirectAndPaymentDetails()
    {
        var gateway = new GatewayHandler(HttpStatusCode.OK, Order(CardInstrument));
        var (adapter, _) = TestHost.Start(gateway);
        var attemptId = Guid.NewGuid();

        var response = await adapter.ExecuteAsync(Request("tordavan_card", attemptId), default);

        Assert.Equal(ProviderResultType.Accepted, response.Status);
        Assert.Null(response.Error);
        Assert.Equal(OrderId, response.ProviderPaymentId);
        Assert.Equal(Money.FromMajor(1500.50m, CurrencyCode.Create("RUB").Value), response.Quote!.ProviderPayment);
        Assert.Equal(Expiry, response.ProviderExpiresAtUtc!.Value.Value);
        // The redirect is the order's payFormUrl, and Bank shows the display name that BankMapping
        // gives ALFA, not the raw code.
        Assert.Equal($"{TestHost.GatewayAddress}/pay/{OrderId}", response.Action!.Redirect!.Url);
        var details = response.Action.DisplayPaymentDetails!;
        Assert.Equal("Alfa-Bank", details.Bank);
        Assert.Equal(new CardPaymentDetails("2200000000000001", "Ivan I."), details.Card);
        Assert.Equal(new PhonePaymentDetails(79990000001, "Ivan I."), details.Phone);
        Assert.Null(details.Qr);

        Assert.Equal(HttpMethod.Post, gateway.Request!.Method);
        Assert.Equal($"{TestHost.GatewayAddress}/api/Orders", gateway.Request.RequestUri!.ToString());
        // The token is the method's ApiToken, card-token, not the TordaVan:Token value.
        Assert.Equal("Bearer card-token", gateway.Request.Headers.Authorization!.ToString());
        // Compared as exact text, so property order, camelCase names and the 1500.50 scale must
        // hold. trafficTypeCode and bankCode come from the method's settings, externalId from
        // AttemptId and externalClientId from ClientId.
        Assert.Equal(
            $$"""{"currency":"RUB","amount":1500.50,"paymentInstrumentType":"Card","trafficTypeCode":"ftd","bankCode":"ALFA","externalId":"{{attemptId}}","externalClientId":"client-1"}""",
            gateway.RequestBody);
    }

    [Fact]
    public async Task UnknownPaymentMethodIsNotSupportedAndSendsNothing()
    {
        var gateway = new GatewayHandler(HttpStatusCode.OK, Order(CardInstrument));
        var (adapter, _) = TestHost.Start(gateway);

        // tordavan_sbp has no PaymentMethods section, so the request is refused before any HTTP
        // call, which the null captured Request shows.
        var response = await adapter.ExecuteAsync(Request("tordavan_sbp"), default);

        Assert.Equal(ProviderResultType.Error, response.Status);
        Assert.Equal("Validation.PaymentNotSupported", response.Error!.Code);
        Assert.Null(gateway.Request);
    }

    /// <summary>
    /// Among these codes only NoAvailablePaymentInstrument makes Declined. Another listed error
    /// keeps its own code as Error, a non-JSON 502 becomes Api.Error, and a 200 order without id or
    /// status becomes UnexpectedError.
    /// </summary>
    [Theory]
    [InlineData(HttpStatusCode.BadRequest, """{"errors":[{"code":"Order.NoAvailablePaymentInstrument","message":"none"}]}""", ProviderResultType.Declined, "Order.NoAvailablePaymentInstrument")]
    [InlineData(HttpStatusCode.BadRequest, """{"errors":[{"code":"Order.AmountTooLow","message":"low"}]}""", ProviderResultType.Error, "Order.AmountTooLow")]
    [InlineData(HttpStatusCode.BadGateway, "<html>Bad Gateway</html>", ProviderResultType.Error, "Api.Error")]
    [InlineData(HttpStatusCode.OK, """{"currency":{"code":"RUB"}}""", ProviderResultType.Error, "UnexpectedError")]
    public async Task GatewayAnswersDecideDeclinedOrError(HttpStatusCode status, string body, ProviderResultType expected, string code)
    {
        var (adapter, _) = TestHost.Start(new GatewayHandler(status, body));

        var response = await adapter.ExecuteAsync(Request("tordavan_card"), default);

        Assert.Equal(expected, response.Status);
        Assert.Equal(code, response.Error!.Code);
    }

    [Fact]
    public async Task BankMissingFromBankMappingIsAnError()
    {
        // SBER has no BankMapping entry, so a successful order still ends as Error with
        // BankNotMapped.
        var (adapter, _) = TestHost.Start(new GatewayHandler(HttpStatusCode.OK, Order("""{"bank":{"code":"SBER"},"card":{"number":"1"}}""")));

        var response = await adapter.ExecuteAsync(Request("tordavan_card"), default);

        Assert.Equal(ProviderResultType.Error, response.Status);
        Assert.Equal("BankNotMapped", response.Error!.Code);
    }

    [Fact]
    public async Task QrInstrumentGivesQrDetails()
    {
        var (adapter, _) = TestHost.Start(new GatewayHandler(HttpStatusCode.OK,
            Order("""{"bank":{"code":"ALFA"},"qr":{"content":"qr-content","url":"http://gateway.test/qr.png"}}""")));

        // The method asks for a card, yet the details follow what the order's instrument carries,
        // here qr only.
        var response = await adapter.ExecuteAsync(Request("tordavan_card"), default);

        var details = response.Action!.DisplayPaymentDetails!;
        Assert.Equal(new QrPaymentDetails("http://gateway.test/qr.png", "qr-content"), details.Qr);
        Assert.Null(details.Card);
    }

    [Fact]
    public async Task GatewayTrafficIsLoggedWithTheProviderCodeAtDebugOnly()
    {
        var (adapter, logs) = TestHost.Start(new GatewayHandler(HttpStatusCode.OK, Order(CardInstrument)));

        await adapter.ExecuteAsync(Request("tordavan_card"), default);

        // Traffic records start with the provider code passed to AddTordaVanApiClient; TestHost
        // sets the minimum level to Debug, without which these records would not reach the
        // collector.
        var traffic = logs.GetSnapshot().Where(record => record.Message.StartsWith("tordavan ")).ToList();
        Assert.Contains(traffic, record => record.Message.StartsWith("tordavan Request Body: {\"currency\":\"RUB\""));
        Assert.Contains(traffic, record => record.Message.StartsWith($"tordavan HTTP Response: OK {{\"id\":\"{OrderId}\""));
        Assert.All(traffic, record => Assert.Equal(LogLevel.Debug, record.Level));
    }

    [Fact]
    public async Task ConfirmedCallbackIsPaymentProcessed()
    {
        // No gateway answer is set up; the callback is expected to map from its body alone.
        var (adapter, _) = TestHost.Start();
        var attemptId = Guid.NewGuid();

        var callbackEvent = await adapter.HandleCallbackAsync(Callback("CONFIRMED", attemptId.ToString()), default);

        Assert.Equal(CallbackEventType.PaymentProcessed, callbackEvent.Type);
        Assert.Equal("tordavan", callbackEvent.ProviderCode.Value);
        Assert.Equal(attemptId, callbackEvent.AttemptId);
        Assert.Equal(OrderId, callbackEvent.ProviderPaymentId);
        // OccurredAtUtc comes from the callback's Timestamp, not from the time of handling.
        Assert.Equal(new DateTime(2026, 12, 13, 21, 10, 0, DateTimeKind.Utc), callbackEvent.OccurredAtUtc.Value);
        Assert.Null(callbackEvent.Error);
    }

    [Theory]
    [InlineData("EXPIRED", CallbackEventType.PaymentNotProcessed)]
    [InlineData("CANCELED", CallbackEventType.PaymentCanceled)]
    public async Task UnpaidCallbackCarriesPaymentFailed(string status, CallbackEventType expected)
    {
        var (adapter, _) = TestHost.Start();

        var callbackEvent = await adapter.HandleCallbackAsync(Callback(status, Guid.NewGuid().ToString()), default);

        Assert.Equal(expected, callbackEvent.Type);
        // Both unpaid outcomes carry PaymentFailed, with the gateway status code as the message.
        Assert.Equal("PaymentFailed", callbackEvent.Error!.Code);
        Assert.Equal(status, callbackEvent.Error.Message);
    }

    /// <summary>
    /// Three bodies each give the parsing error with the raw body kept and AttemptId left empty:
    /// the literal null, a body without Order, and an ExternalId that is not a Guid. A warning is
    /// checked only where its text is given, and it must end with the raw body.
    /// </summary>
    [Theory]
    [InlineData("null", "deserialize into null")]
    [InlineData("""{"Event":"ORDER_CONFIRMED","Timestamp":"2026-12-13T21:10:00Z"}""", null)]
    [InlineData("""{"Event":"ORDER_CONFIRMED","Order":{"ExternalId":"attempt-7","Status":{"Id":3,"Code":"CONFIRMED","Name":"C"}}}""", "Failed to parse AttemptId")]
    public async Task UnreadableCallbackIsAParsingError(string body, string? warning)
    {
        var (adapter, logs) = TestHost.Start();

        var callbackEvent = await adapter.HandleCallbackAsync(new ProviderCallbackContext { Body = body }, default);

        Assert.Equal("Callback.JsonParsingErrorCode", callbackEvent.Error!.Code);
        Assert.Equal(body, callbackEvent.Error.RawPayload);
        Assert.Equal(Guid.Empty, callbackEvent.AttemptId);
        if (warning != null)
        {
            Assert.Contains(logs.GetSnapshot(), record =>
                record.Level == LogLevel.Warning && record.Message.Contains(warning) && record.Message.EndsWith(body));
        }
    }
}
