/*
 * Builds the failure-shaped execute responses used by the adapter, leaving payment id, quote,
 * action and expiry empty.
 */
using SYRENO.ShardController.ProviderAdapter.Models;
using SYRENO.ShardController.ProviderAdapter.Models.ProviderAction;
using SYRENO.ShardController.ProviderAdapter.Enums;

namespace WelneLor.Utils;

public static class ResponseHelper
{
    public static ExecuteResponse Error(
        string errorCode,
        string? errorMessage = null,
        string? rawPayload = null)
    {
        // Error keeps any raw payload inside the error object and leaves the response's raw field
        // empty.
        return new ExecuteResponse(
            status: ProviderResultType.Error,
            providerPaymentId: null,
            quote: null,
            action: null,
            error: new ErrorDto(errorCode, errorMessage, rawPayload),
            providerExpiresAtUtc: null,
            rawResponse: null
        );
    }

    public static ExecuteResponse Declined(
        string errorCode,
        string? errorMessage = null,
        string? rawPayload = null)
    {
        // Declined does the reverse: the raw payload goes into the response's raw field and the
        // error object carries only code and message.
        return new ExecuteResponse(
            status: ProviderResultType.Declined,
            providerPaymentId: null,
            quote: null,
            action: null,
            error: new ErrorDto(errorCode, errorMessage),
            providerExpiresAtUtc: null,
            rawResponse: rawPayload
        );
    }

    /// <summary>
    /// Fixed validation code and message, used by ExecuteAsync when the payment method code has no
    /// configured parameters.
    /// </summary>
    public static ExecuteResponse MethodNotSupported() 
        => Error("Validation.PaymentNotSupported", "Метод не поддерживается провайдером");
}
