/*
 * Wires the adapter registration to an in-memory gateway. GatewayHandler becomes the primary
 * handler of the client that AddTordaVanApiClient registers, so requests pass through the
 * adapter's own HTTP pipeline without a network. Start hands back the adapter with a collector of
 * every log record at Debug and above.
 */
using System.Net;
using System.Text;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Testing;
using SYRENO.ShardController.ProviderAdapter;
using SYRENO.Types.Codes;

namespace WelneLor.Tests;

/// <summary>
/// Answers every gateway request with one status and body, and keeps the last request.
/// </summary>
internal sealed class GatewayHandler(HttpStatusCode status, string body) : HttpMessageHandler
{
    public HttpRequestMessage? Request { get; private set; }
    public string? RequestBody { get; private set; }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        Request = request;
        // The body is read inside SendAsync so tests can compare the exact JSON sent; it is null
        // when the request has no content.
        RequestBody = request.Content == null ? null : await request.Content.ReadAsStringAsync(cancellationToken);
        return new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, "application/json") };
    }
}

/// <summary>
/// Joins the adapter as a host does: configuration, logging, AddTordaVanApiClient, a scope.
/// </summary>
internal static class TestHost
{
    public const string GatewayAddress = "http://gateway.test:5080";

    public static (IProviderAdapter Adapter, FakeLogCollector Logs) Start(GatewayHandler? gateway = null)
    {
        gateway ??= new GatewayHandler(HttpStatusCode.InternalServerError, "");
        // Only tordavan_card is configured and only ALFA is mapped; the general Token differs from
        // the method's ApiToken so tests can tell which one was sent.
        IConfiguration configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["TordaVan:BaseAddress"] = GatewayAddress,
            ["TordaVan:Token"] = "token",
            ["TordaVan:PaymentMethods:tordavan_card:ApiToken"] = "card-token",
            ["TordaVan:PaymentMethods:tordavan_card:TrafficTypeCode"] = "ftd",
            ["TordaVan:PaymentMethods:tordavan_card:PaymentInstrumentType"] = "Card",
            ["TordaVan:PaymentMethods:tordavan_card:BankCode"] = "ALFA",
            ["TordaVan:BankMapping:ALFA"] = "Alfa-Bank",
        }).Build();

        var services = new ServiceCollection().AddLogging(logging => logging.SetMinimumLevel(LogLevel.Debug)).AddFakeLogging();
        services.AddTordaVanApiClient(configuration, new ProviderCode("tordavan"),
            configureHttpClient: builder => builder.ConfigurePrimaryHttpMessageHandler(() => gateway));
        // validateScopes makes resolving a scoped service from the root provider throw, so the
        // adapter must come from a scope.
        var provider = services.BuildServiceProvider(validateScopes: true);
        var adapter = provider.CreateScope().ServiceProvider.GetRequiredService<IProviderAdapter>();
        return (adapter, provider.GetFakeLogCollector());
    }
}
