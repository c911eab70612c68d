using Microsoft.Extensions.Logging;

namespace WelneLor.Logging;

internal static partial class CallbackHandlingLogs
{
    /// <summary>
    /// Source-generated logger. The raw body goes to Debug only, so full callback payloads are
    /// written just when Debug is enabled for this category.
    /// </summary>
    [LoggerMessage(
        Level = LogLevel.Debug,
        Message = "Received callback from {ProviderCode}, raw body: {RawBody}")]
    public static partial void RawCallbackBody(
        ILogger logger,
        string providerCode,
        string rawBody);

    /// <summary>
    /// Logged when the body is not valid JSON or produced a null object, for example a literal null
    /// body.
    /// </summary>
    [LoggerMessage(
        Level = LogLevel.Warning,
        Message = "Callback from {ProviderCode} deserialize into null: {RawBody}")]
    public static partial void DeserializedIntoNull(
        ILogger logger,
        string providerCode,
        string rawBody);

    /// <summary>
    /// Logged with the raw body so the unreadable attempt identifier can be traced back to the
    /// exact payload.
    /// </summary>
    [LoggerMessage(
        Level = LogLevel.Warning,
        Message = "Failed to parse AttemptId from {ProviderCode} callback {RawBody}")]
    public static partial void AttemptIdParseFailed(
        ILogger logger,
        string providerCode,
        string rawBody);
}
