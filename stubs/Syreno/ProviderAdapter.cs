// Stand-in for the host's SYRENO SDK (SYRENO.ShardController.ProviderAdapter): the contract a
// provider adapter implements and the host calls, with only the members WelneLor calls.
using SYRENO.Finance;
using SYRENO.ShardController.ProviderAdapter.Enums;
using SYRENO.ShardController.ProviderAdapter.Models;
using SYRENO.ShardController.ProviderAdapter.Models.Callback;
using SYRENO.ShardController.ProviderAdapter.Models.ProviderAction;
using SYRENO.ShardController.ProviderAdapter.Models.ProviderAction.PaymentDetails;
using SYRENO.Types.Codes;
using SYRENO.Types.Time;

namespace SYRENO.ShardController.ProviderAdapter
{
    public interface IProviderAdapter
    {
        ProviderCode ProviderCode { get; }

        Task<ExecuteResponse> ExecuteAsync(ExecuteRequest request, CancellationToken cancellationToken);

        Task<CallbackEvent> HandleCallbackAsync(ProviderCallbackContext callback, CancellationToken cancellationToken);
    }
}

namespace SYRENO.ShardController.ProviderAdapter.Enums
{
    public enum ProviderResultType { Accepted, Declined, Error }

    public enum PaymentDetailsType { Card }

    public enum CallbackEventType { Unknown, PaymentProcessed, PaymentNotProcessed, PaymentCanceled }
}

namespace SYRENO.ShardController.ProviderAdapter.Models
{
    public sealed class ClientInfo
    {
        public required string ClientId { get; init; }
    }

    public sealed class ExecuteRequest
    {
        public required PaymentMethodCode PaymentMethodCode { get; init; }
        public required Money RequestedAmount { get; init; }
        public required Guid AttemptId { get; init; }
        public required ClientInfo ClientInfo { get; init; }
    }

    public sealed class ExecuteResponse(
        ProviderResultType status,
        string? providerPaymentId,
        ProviderQuoteDto? quote,
        ProviderActionDto? action,
        ErrorDto? error,
        UtcDateTime? providerExpiresAtUtc,
        string? rawResponse)
    {
        public ProviderResultType Status { get; } = status;
        public string? ProviderPaymentId { get; } = providerPaymentId;
        public ProviderQuoteDto? Quote { get; } = quote;
        public ProviderActionDto? Action { get; } = action;
        public ErrorDto? Error { get; } = error;
        public UtcDateTime? ProviderExpiresAtUtc { get; } = providerExpiresAtUtc;
        public string? RawResponse { get; } = rawResponse;
    }

    public sealed record ErrorDto(string Code, string? Message, string? RawPayload = null);

    public sealed class ProviderQuoteDto(Money providerPayment)
    {
        public Money ProviderPayment { get; } = providerPayment;
    }
}

namespace SYRENO.ShardController.ProviderAdapter.Models.Callback
{
    public sealed class ProviderCallbackContext
    {
        public required string Body { get; init; }
    }

    public sealed class CallbackEvent
    {
        public required ProviderCode ProviderCode { get; init; }
        public string? ProviderPaymentId { get; init; }
        public Guid AttemptId { get; init; }
        public CallbackEventType Type { get; init; }
        public string? EventId { get; init; }
        public UtcDateTime OccurredAtUtc { get; init; }
        public ErrorDto? Error { get; init; }
    }
}

namespace SYRENO.ShardController.ProviderAdapter.Models.ProviderAction
{
    public enum ProviderActionType { DisplayPaymentDetails }

    public sealed class ProviderActionDto
    {
        public ProviderActionType Type { get; init; }
        public RedirectActionDto? Redirect { get; init; }
        public DisplayPaymentDetailsActionDto? DisplayPaymentDetails { get; init; }
    }

    public sealed record RedirectActionDto(string Url);

    public sealed class DisplayPaymentDetailsActionDto
    {
        public PaymentDetailsType Type { get; init; }
        public string? Bank { get; init; }
        public CardPaymentDetails? Card { get; init; }
        public PhonePaymentDetails? Phone { get; init; }
        public BankAccountPaymentDetails? BankAccount { get; init; }
        public QrPaymentDetails? Qr { get; init; }
        public string? Deeplink { get; init; }
    }
}

namespace SYRENO.ShardController.ProviderAdapter.Models.ProviderAction.PaymentDetails
{
    public sealed record CardPaymentDetails(string Number, string? HolderName);

    public sealed record PhonePaymentDetails(long Phone, string? HolderName);

    public sealed record BankAccountPaymentDetails(string AccountNumber, string? HolderName);

    public sealed record QrPaymentDetails(string? Url, string? Content);
}
