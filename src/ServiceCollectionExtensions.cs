/*
 * Registers the provider adapter and its HTTP client against one configuration section. That
 * section supplies both the client's base address and the bound settings object, and the given
 * provider code is passed to the logging handler and to each adapter instance.
 */
using System;
using System.Net.Http;
using WelneLor.Logging;
using WelneLor.Services;
using WelneLor.Utils;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SYRENO.ShardController.ProviderAdapter;
using SYRENO.Types.Codes;

namespace WelneLor;

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddTordaVanApiClient(
        this IServiceCollection services,
        IConfiguration configuration,
        ProviderCode providerCode,
        string configSectionName = "TordaVan",
        Action<IHttpClientBuilder>? configureHttpClient = null)
    {
        ArgumentNullException.ThrowIfNull(configuration);
        // Read once at registration, so the client's address does not follow later configuration
        // changes; a missing or blank value falls back to the fixed default address.
        string? baseUrl = configuration[configSectionName + ":BaseAddress"];
        
        services.AddTransient(sp => new LoggingHttpMessageHandler(
            sp.GetRequiredService<ILogger<LoggingHttpMessageHandler>>(),
            providerCode));

        var clientBuilder = services.AddHttpClient<TordaVanApiClient>((serviceProvider, client) =>
            {
                if (!string.IsNullOrWhiteSpace(baseUrl))
                {
                    client.BaseAddress = new Uri(baseUrl);
                }
                else
                {
                    client.BaseAddress = new Uri("https://core.tordavan.org");
                }
            })
            .AddHttpMessageHandler<LoggingHttpMessageHandler>();

        // Lets callers add policies or handlers to the same client builder.
        configureHttpClient?.Invoke(clientBuilder);
        
        // Creates the client by the name that the typed-client registration above uses by default,
        // so it gets the base address and logging handler; this later registration is the one
        // resolved for TordaVanApiClient.
        services.AddScoped(sp =>
            new TordaVanApiClient(sp.GetRequiredService<IHttpClientFactory>().CreateClient("TordaVanApiClient")));

        services.Configure<PrisaTixettings>(configuration.GetSection(configSectionName));
        
        // Adapters are scoped and share one API client per scope.
        services.AddScoped<IProviderAdapter, ProviderImplementation>(sp =>
            new ProviderImplementation(
                providerCode,
                sp.GetRequiredService<Microsoft.Extensions.Options.IOptions<PrisaTixettings>>(),
                sp.GetRequiredService<TordaVanApiClient>(),
                sp.GetRequiredService<ILogger<ProviderImplementation>>()
            ));

        return services;
    }
}
