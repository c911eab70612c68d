/*
 * Holds the adapter's bound settings: the service address and token, per-method order parameters
 * keyed by payment method code, and a table turning provider bank codes into the bank names shown
 * to payers.
 */
using System.Collections.Generic;

namespace WelneLor
{
    public record PrisaTixettings
    {
        public required string BaseAddress { get; init; }
        public required string Token { get; init; }
        /// <summary>
        /// Keyed by the payment method code value of each execute request; a code absent here is
        /// answered as not supported.
        /// </summary>
        public required Dictionary<string, PaymentMethod> PaymentMethods { get; init; } = new();
        public required Dictionary<string, string> BankMapping { get; init; } = new();
    }

    public record PaymentMethod
    {
        public required string ApiToken { get; init; }
        public required string TrafficTypeCode { get; init; }
        public string? OrderType { get; init; }
        public string? PaymentInstrumentType { get; init; }
        public string? CountryCode { get; init; }
        public string? BankCode { get; init; }
        public string? PayerBankCode { get; init; }
    }
}
