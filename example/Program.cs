// Does the host's part for the adapter: configuration, logging, registration, and one call.
//   execute <paymentMethodCode> <amount> <currency> <clientId>
//   callback <file>
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SYRENO.Finance;
using SYRENO.ShardController.ProviderAdapter;
using SYRENO.ShardController.ProviderAdapter.Models;
using SYRENO.ShardController.ProviderAdapter.Models.Callback;
using SYRENO.Types.Codes;
using WelneLor;

// Builds configuration from appsettings.json beside the binary and then environment variables,
// which override it for equal keys, resolves the adapter from a scope, runs the command the
// arguments match and prints the result as JSON on standard output, exiting 0, or 2 when no
// command matched.
IConfiguration configuration = new ConfigurationBuilder()
    .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
    .AddEnvironmentVariables()
    .Build();

var services = new ServiceCollection()
    .AddLogging(logging => logging.AddConsole(console => console.LogToStandardErrorThreshold = LogLevel.Trace));
services.AddTordaVanApiClient(configuration, new ProviderCode("tordavan"));
using var provider = services.BuildServiceProvider();
using var scope = provider.CreateScope();
var adapter = scope.ServiceProvider.GetRequiredService<IProviderAdapter>();

// Amounts parse with the invariant culture, so 1500.50 needs a dot in any locale and text that is
// not a number throws FormatException; each execute gets a fresh AttemptId.
object? result = args switch
{
    ["execute", var method, var amount, var currency, var clientId] => await adapter.ExecuteAsync(new ExecuteRequest
    {
        PaymentMethodCode = new PaymentMethodCode(method),
        RequestedAmount = Money.FromMajor(decimal.Parse(amount, CultureInfo.InvariantCulture), CurrencyCode.Create(currency).Value),
        AttemptId = Guid.NewGuid(),
        ClientInfo = new ClientInfo { ClientId = clientId }
    }, CancellationToken.None),
    ["callback", var file] => await adapter.HandleCallbackAsync(
        new ProviderCallbackContext { Body = File.ReadAllText(file) }, CancellationToken.None),
    _ => null
};

if (result == null)
{
    Console.Error.WriteLine("usage: execute <paymentMethodCode> <amount> <currency> <clientId> | callback <file>");
    return 2;
}

// The value is serialized by its runtime type; relaxed escaping keeps non-ASCII text readable, and
// enums print as names such as Accepted.
Console.WriteLine(JsonSerializer.Serialize(result, new JsonSerializerOptions
{
    WriteIndented = true,
    Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    Converters = { new JsonStringEnumConverter() }
}));
return 0;
