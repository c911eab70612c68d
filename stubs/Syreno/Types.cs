// Stand-in for the host's SYRENO SDK (SYRENO.Types and SYRENO.Finance): only the members WelneLor calls.
using SYRENO.Primitives.Results;
using SYRENO.Types.Codes;

namespace SYRENO.Types.Codes
{
    public sealed record ProviderCode(string Value);

    public sealed record PaymentMethodCode(string Value);

    public sealed record CurrencyCode
    {
        private CurrencyCode(string value) => Value = value;

        public string Value { get; }

        public static Result<CurrencyCode> Create(string? value)
        {
            if (value is not { Length: 3 } || !value.All(char.IsAsciiLetter))
            {
                return Result.Failure<CurrencyCode>(new Error("Currency.Invalid", $"'{value}' is not a three-letter currency code."));
            }

            return new CurrencyCode(value.ToUpperInvariant());
        }

        public static implicit operator string(CurrencyCode code) => code.Value;
    }
}

namespace SYRENO.Types.Time
{
    public readonly record struct UtcDateTime
    {
        private UtcDateTime(DateTime value) => Value = value;

        public DateTime Value { get; }

        public static Result<UtcDateTime> Create(DateTime value)
        {
            if (value.Kind != DateTimeKind.Utc)
            {
                return Result.Failure<UtcDateTime>(new Error("Time.NotUtc", $"{value:O} is not a UTC time."));
            }

            return new UtcDateTime(value);
        }
    }
}

namespace SYRENO.Finance
{
    public sealed record Money(decimal Amount, CurrencyCode Currency)
    {
        public static Money FromMajor(decimal amount, CurrencyCode currency) => new(amount, currency);

        public decimal ToMajor() => Amount;
    }
}
