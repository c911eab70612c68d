using System.Net;
using Microsoft.Extensions.Logging;
using SYRENO.Types.Codes;

namespace WelneLor.Services;

/// <summary>
/// Обработчик HTTP-сообщений для логирования запросов и ответов.
/// </summary>
public partial class LoggingHttpMessageHandler(ILogger<LoggingHttpMessageHandler> logger, ProviderCode providerCode) : DelegatingHandler
{
    /// <summary>
    /// Every request body and every response body is written to the log at Debug level, tagged
    /// with the provider code, so card numbers and holder names in bodies reach logs only when Debug
    /// is enabled for this category.
    /// </summary>
    protected override async Task<HttpResponseMessage> SendAsync(
        HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        if (request == null) throw new AggregateException($"Parameter '{nameof(request)}' can not be null");
        
        if (request.Content != null)
        {
            // Reading the request content here happens before the base handler sends it, so the
            // content must be readable more than once; the JsonContent that TordaVanApiClient sends
            // is.
            string contentStr = await request.Content.ReadAsStringAsync(cancellationToken);
            LogSendingRequestWithContent(providerCode.Value, contentStr);
        }
        
        HttpResponseMessage response = await base.SendAsync(request, cancellationToken);

        // The response body is read into memory before being returned; the caller can still read
        // it because the content is buffered after this call.
        string responseContent = await response.Content.ReadAsStringAsync(cancellationToken);
        LogResponseWithContent(providerCode.Value, response.StatusCode, responseContent);
        
        return response;
    }

    [LoggerMessage(LogLevel.Debug, Message = "{ProviderCode} Request Body: {Body}")]
    private partial void LogSendingRequestWithContent(string providerCode, string body);

    [LoggerMessage(LogLevel.Debug, Message = "{ProviderCode} HTTP Response: {StatusCode} {Body}")]
    private partial void LogResponseWithContent(string providerCode, HttpStatusCode statusCode, string body);
}
