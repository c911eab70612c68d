/*
 * Order model bound from JSON by the exact property names in each attribute; every property is
 * init-only, so it is set during construction or deserialization only.
 */
using System.Text.Json.Serialization;

namespace WelneLor.Models;

public class WebhookOrder
{
    /// <summary>
    /// Nothing marks this required, so a missing Id leaves Guid.Empty instead of failing
    /// deserialization.
    /// </summary>
    [JsonPropertyName("Id")]
    public Guid Id { get; init; }

    [JsonPropertyName("ExternalId")]
    public string ExternalId { get; init; }

    [JsonPropertyName("ExternalClientId")]
    public string ExternalClientId { get; init; }

    [JsonPropertyName("Type")]
    public OrderTypeInfo Type { get; init; }

    [JsonPropertyName("Status")]
    public OrderStatus Status { get; init; }

    [JsonPropertyName("Amount")]
    public decimal Amount { get; init; }

    [JsonPropertyName("Currency")]
    public CurrencyInfo Currency { get; init; }

    [JsonPropertyName("TrafficType")]
    public TrafficTypeInfo TrafficType { get; init; }

    [JsonPropertyName("PaymentInstrument")]
    public PaymentInstrumentInfo PaymentInstrument { get; init; }

    [JsonPropertyName("PaymentInfo")]
    public PaymentInfo PaymentInfo { get; init; }

    /// <summary>
    /// The Utc suffix is only a name: a trailing Z in the text yields DateTimeKind.Utc, while text
    /// without an offset gives Unspecified.
    /// </summary>
    [JsonPropertyName("CreatedAtUtc")]
    public DateTime CreatedAtUtc { get; init; }

    [JsonPropertyName("UpdatedAtUtc")]
    public DateTime UpdatedAtUtc { get; init; }

    [JsonPropertyName("ExpiresAtUtc")]
    public DateTime ExpiresAtUtc { get; init; }

    /// <summary>
    /// Nullable, so an absent or null value stays null.
    /// </summary>
    [JsonPropertyName("AppealId")]
    public Guid? AppealId { get; init; }
}
