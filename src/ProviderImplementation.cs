/*
 * Adapts one payment provider to the platform's adapter contract in two directions. ExecuteAsync
 * turns a request into an order on the provider's API, using per-method parameters from settings,
 * and converts the returned order into status, quote, expiry and payment-detail actions for the
 * payer. HandleCallbackAsync parses the provider's webhook body into a callback event that is tied
 * back to the attempt through the order's external id. Expected failures, such as an unknown
 * method, an unmapped bank or an unparseable callback, come back as error results.
 */
using SYRENO.Finance;
using SYRENO.ShardController.ProviderAdapter;
using SYRENO.ShardController.ProviderAdapter.Enums;
using SYRENO.ShardController.ProviderAdapter.Models;
using SYRENO.ShardController.ProviderAdapter.Models.Callback;
using SYRENO.Types.Codes;
using SYRENO.Types.Time;
using System;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using CallbackEvent = SYRENO.ShardController.ProviderAdapter.Models.Callback.CallbackEvent;
using ProviderAction = SYRENO.ShardController.ProviderAdapter.Models.ProviderAction;
using SYRENO.Primitives.Results;
using Microsoft.Extensions.Logging;
using WelneLor.Logging;
using WelneLor.Models;
using WelneLor.Services;
using WelneLor.Utils;
using Microsoft.Extensions.Options;

namespace WelneLor;

/// <summary>
/// Keeps no per-call state; settings are read through IOptions on each call, and the provider code
/// stamps every callback event.
/// </summary>
internal sealed class ProviderImplementation : IProviderAdapter
{
    private ProviderCode _providerCode;
    private IOptions<PrisaTixettings> _settings;
    private TordaVanApiClient _apiClient;
    private ILogger<ProviderImplementation> _logger;

    public ProviderImplementation(ProviderCode providerCode, IOptions<PrisaTixettings> settings,
        TordaVanApiClient apiClient, ILogger<ProviderImplementation> logger)
    {
        _providerCode = providerCode;
        _settings = settings;
        _apiClient = apiClient;
        _logger = logger;
    }

    /// <summary>
    /// The method's parameters are looked up before any network call, so an unconfigured method
    /// gets the not-supported error without contacting the provider. The attempt id is sent as the
    /// order's external id, which HandleCallbackAsync later parses back into AttemptId.
    /// </summary>
    public async Task<ExecuteResponse> ExecuteAsync(ExecuteRequest request, CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);

        if (!_settings.Value.PaymentMethods.TryGetValue(request.PaymentMethodCode.Value, out PaymentMethod? paymentMethod))
        {
            return ResponseHelper.MethodNotSupported();
        }

        // Any exception from order creation through response building, including one raised by
        // cancellation, becomes an UnexpectedError response carrying the exception message.
        try
        {
            OrderRequest orderRequest = new OrderRequest
            {
                Amount = request.RequestedAmount.ToMajor(),
                Currency = request.RequestedAmount.Currency,
                ExternalId = request.AttemptId.ToString(),
                ExternalClientId = request.ClientInfo.ClientId,
                TrafficTypeCode = paymentMethod.TrafficTypeCode,
                OrderType = paymentMethod.OrderType,
                PaymentInstrumentType = paymentMethod.PaymentInstrumentType,
                CountryCode = paymentMethod.CountryCode,
                PayerBankCode = paymentMethod.PayerBankCode,
                BankCode = paymentMethod.BankCode
            };
            
            ApiResponse<OrderResponse>? response = await _apiClient.CreateOrderAsync(paymentMethod.ApiToken, orderRequest, cancellationToken);

            // A non-null Result counts as success whatever else the envelope holds; everything
            // else falls through to the declined-or-error choice below.
            if (response is { Result: not null })
            {
                var order = response.Result.Order;
                
                // The currency is validated again from the provider's reply rather than reused
                // from the request, and an unrecognised code ends the mapping with that validation
                // error.
                Result<CurrencyCode> currencyResult  = CurrencyCode.Create(order.Currency.Code);
                if (currencyResult.IsFailure)
                {
                    return ResponseHelper.Error(currencyResult.Error.Code, currencyResult.Error.Message);
                }
                
                // Every bank code the provider may return needs a BankMapping entry, otherwise the
                // execution ends with the BankNotMapped error.
                Result<string> bankResult = MapBankCode(order.PaymentInstrument.Bank.Code);
                if (bankResult.IsFailure)
                {
                    return ResponseHelper.Error(bankResult.Error.Code, bankResult.Error.Message);
                }

                var bank = bankResult.Value;
                
                // The quote reports the amount set on the order, rebuilt from its major-unit value
                // and the validated currency; providerPaymentId is the order id.
                return new ExecuteResponse(
                    status: MapOrderStatus(order.Status),
                    providerPaymentId: order.Id.ToString(),
                    quote: new ProviderQuoteDto
                    (
                        providerPayment: Money.FromMajor(order.Amount, currencyResult.Value)
                    ),
                    action: MapResultAction(order, bank),
                    error: null,
                    providerExpiresAtUtc: UtcDateTime.Create(order.ExpiresAtUtc).Value,
                    rawResponse: response.RawResponse
                );
            }

            // Only the no-available-instrument error is a decline, and it keeps the raw reply; any
            // other code, or a null response, becomes a generic error, with Api.Error used when no
            // code was supplied.
            return response != null && response.ErrorCode == "Order.NoAvailablePaymentInstrument"
                ? ResponseHelper.Declined(response.ErrorCode, response.ErrorMessage, response.RawResponse)
                : ResponseHelper.Error(response?.ErrorCode ?? "Api.Error", response?.ErrorMessage);
        }
        catch (Exception e)
        {
            return ResponseHelper.Error("UnexpectedError", e.Message);
        }
    }

    /// <summary>
    /// Always yields a display-payment-details action typed as Card, with a redirect only when a
    /// pay form URL exists. Card number, phone and bank account all come from the same card block
    /// and are each included only when present, so several can be set at once; the deeplink is
    /// never set.
    /// </summary>
    private static ProviderAction.ProviderActionDto MapResultAction(
        Models.Order order, string bank)
    {
        ProviderAction.RedirectActionDto? redirectAction = null;

        if (order.PayFormUrl != null)
        {
            // OriginalString keeps the URL exactly as received rather than the normalised form.
            redirectAction = new ProviderAction.RedirectActionDto(order.PayFormUrl.OriginalString);
        }

        var paymentDetails = order.PaymentInstrument;
        
        return new ProviderAction.ProviderActionDto
        {
            Type = ProviderAction.ProviderActionType.DisplayPaymentDetails,
            Redirect = redirectAction,
            DisplayPaymentDetails = new ProviderAction.DisplayPaymentDetailsActionDto
            {
                Type = PaymentDetailsType.Card,
                Bank = bank,
                Card = MapCard(paymentDetails.Card),
                Phone = MapPhone(paymentDetails.Card),
                BankAccount = MapBankAccount(paymentDetails.Card),
                Qr = MapQr(paymentDetails.Qr),
                Deeplink = null
            }
        };
    }

    private static ProviderAction.PaymentDetails.QrPaymentDetails? MapQr(
        Models.QrInfo? paymentDetailsQr)
    {
        if (paymentDetailsQr == null)
        {
            return null;
        }
        
        return new ProviderAction.PaymentDetails.QrPaymentDetails(paymentDetailsQr.Url, paymentDetailsQr.Content);
    }

    private static ProviderAction.PaymentDetails.CardPaymentDetails? MapCard(
        Models.CardInfo? paymentDetailsCard)
    {
        // A blank or whitespace-only number counts as absent, so no empty card is shown.
        if (paymentDetailsCard == null || string.IsNullOrWhiteSpace(paymentDetailsCard.Number))
        {
            return null;
        }
        
        return new ProviderAction.PaymentDetails.CardPaymentDetails(paymentDetailsCard.Number, paymentDetailsCard.HolderName);
    }

    private static ProviderAction.PaymentDetails.PhonePaymentDetails? MapPhone(
        Models.CardInfo? paymentDetailsCard)
    {
        // Unlike card and account, only a null phone is skipped; its Value is passed with the
        // card's holder name.
        if (paymentDetailsCard == null || paymentDetailsCard.Phone == null)
        {
            return null;
        }
        
        return new ProviderAction.PaymentDetails.PhonePaymentDetails(paymentDetailsCard.Phone.Value, paymentDetailsCard.HolderName);
    }

    private static ProviderAction.PaymentDetails.BankAccountPaymentDetails? MapBankAccount(
        Models.CardInfo? paymentDetailsCard)
    {
        if (paymentDetailsCard == null || string.IsNullOrWhiteSpace(paymentDetailsCard.AccountNumber))
        {
            return null;
        }
        
        return new ProviderAction.PaymentDetails.BankAccountPaymentDetails(paymentDetailsCard.AccountNumber, paymentDetailsCard.HolderName);
    }

    /// <summary>
    /// Translates the provider's bank code through BankMapping: with an entry "X" → "Y", code "X"
    /// yields "Y", and any unlisted code yields a BankNotMapped failure naming that code.
    /// </summary>
    private Result<string> MapBankCode(
        string bankCode)
    {
        if (!_settings.Value.BankMapping.TryGetValue(bankCode, out var bank))
        {
            return Result.Failure<string>(Errors.BankNotMapped(bankCode));
        }
        
        return bank;
    }

    /// <summary>
    /// Only Pending maps to Accepted and Refunded to Declined; every other status code maps to
    /// Error.
    /// </summary>
    private static ProviderResultType MapOrderStatus(OrderStatus responseStatus)
    {
        return responseStatus.Code switch
        {
            OrderStatusCode.Pending => ProviderResultType.Accepted,
            OrderStatusCode.Refunded => ProviderResultType.Declined,
            _ => ProviderResultType.Error
        };
    }

    /// <summary>
    /// Runs synchronously and wraps each outcome in a completed task. The raw body is logged before
    /// parsing. Three checks, each giving an error event with an empty attempt id and default type,
    /// catch unparseable JSON, a missing order and an external id that is not a GUID.
    /// </summary>
    public Task<CallbackEvent> HandleCallbackAsync(ProviderCallbackContext callback, 
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(callback);
        
        CallbackHandlingLogs.RawCallbackBody(_logger, ProviderCode.Value, callback.Body);

        WebhookNotification? webhookNotification;
        // Malformed JSON is folded into the null case, so both give the same parsing error event;
        // other exception types are not caught here.
        try
        {
            webhookNotification = JsonSerializer.Deserialize<WebhookNotification>(callback.Body);
        }
        catch (JsonException)
        {
            webhookNotification = null;
        }
        
        if (webhookNotification == null)
        {
            CallbackHandlingLogs.DeserializedIntoNull(_logger, ProviderCode.Value, callback.Body);
            return Task.FromResult(new CallbackEvent
            {
                ProviderCode = ProviderCode,
                ProviderPaymentId = null,
                AttemptId = Guid.Empty,
                Type = default,
                EventId = null,
                OccurredAtUtc = default,
                Error = new ErrorDto("Callback.JsonParsingErrorCode",
                    "Unable to deserialize callback payload",
                    callback.Body),
            });
        }

        if (IsNull(webhookNotification.Order))
        {
            return Task.FromResult(new CallbackEvent
            {
                ProviderCode = ProviderCode,
                ProviderPaymentId = null,
                AttemptId = Guid.Empty,
                Type = default,
                EventId = null,
                OccurredAtUtc = default,
                Error = new ErrorDto("Callback.JsonParsingErrorCode",
                    $"Field 'order' should not be null",
                    callback.Body),
            });
        }

        // The external id is the attempt id sent by ExecuteAsync, so a value that does not parse
        // as a GUID cannot be tied to an attempt.
        if (!Guid.TryParse(webhookNotification.Order.ExternalId, out Guid externalId))
        {
            CallbackHandlingLogs.AttemptIdParseFailed(_logger, ProviderCode.Value, callback.Body);
            return Task.FromResult(new CallbackEvent
            {
                ProviderCode = ProviderCode,
                ProviderPaymentId = null,
                AttemptId = Guid.Empty,
                Type = default,
                EventId = null,
                OccurredAtUtc = default,
                Error = new ErrorDto("Callback.JsonParsingErrorCode",
                    $"Unable to parse attempt id from {webhookNotification.Order.ExternalId}",
                    callback.Body),
            });
        }

        CallbackEventType callbackType = MapCallbackType(webhookNotification.Order.Status);

        ErrorDto? errorDto = null;
        
        // Every status other than Confirmed or Finalized, including Unknown, carries a
        // PaymentFailed error whose message is the status name.
        if (callbackType != CallbackEventType.PaymentProcessed)
        {
            errorDto = new ErrorDto("PaymentFailed", webhookNotification.Order.Status.Name, callback.Body);
        }

        return Task.FromResult(new CallbackEvent
        {
            ProviderCode = ProviderCode,
            ProviderPaymentId = webhookNotification.Order.Id.ToString(),
            AttemptId = externalId,
            Type = callbackType,
            EventId = webhookNotification.Order.Id.ToString(),
            OccurredAtUtc = UtcDateTime.Create(webhookNotification.Timestamp.ToUniversalTime()).Value,
            Error = errorDto
        });
    }

    private static bool IsNull(object? value)
    {
        return value == null;
    }

    /// <summary>
    /// Confirmed and Finalized both mean processed, Expired means not processed and Canceled means
    /// cancelled; any other code, Pending included, gives Unknown.
    /// </summary>
    private static CallbackEventType MapCallbackType(OrderStatus orderStatus)
    {
        return orderStatus.Code switch
        {
            OrderStatusCode.Confirmed or OrderStatusCode.Finalized => CallbackEventType.PaymentProcessed,
            OrderStatusCode.Expired => CallbackEventType.PaymentNotProcessed,
            OrderStatusCode.Canceled => CallbackEventType.PaymentCanceled,
            _ => CallbackEventType.Unknown
        };
    }

    public ProviderCode ProviderCode => _providerCode;
}
