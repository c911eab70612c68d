/*
 * Sends order-creation requests to the TordaVan HTTP API and turns every outcome, thrown
 * exceptions included, into an ApiResponse; only a null request throws. Each call builds its own
 * request message with that call's bearer token, so one client can serve calls with different
 * tokens. Both constructors set the same JSON options, so requests and responses are handled alike
 * either way.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using WelneLor.Models;

namespace WelneLor.Services;

/// <summary>
/// Клиент для взаимодействия с TordaVan API.
/// </summary>
public sealed class TordaVanApiClient : IDisposable
{
    private readonly HttpClient _httpClient;
    /// <summary>
    /// Used both to write requests and to read responses: camelCase names, nulls omitted on write,
    /// enums as camelCase strings, with integers also accepted when read.
    /// </summary>
    private readonly JsonSerializerOptions _jsonOptions;

    /// <summary>
    /// Инициализирует новый экземпляр класса <see cref="TordaVanApiClient"/>.
    /// </summary>
    /// <param name="apiToken">Токен шлюза</param>
    /// <param name="baseUrl">Базовый URL API.</param>
    public TordaVanApiClient(string apiToken, Uri? baseUrl = null)
    {
        if (string.IsNullOrWhiteSpace(apiToken))
            throw new ArgumentException("API токен не может быть пустым", nameof(apiToken));

        // The relative path /api/Orders is resolved against this BaseAddress, so without a baseUrl
        // every call goes to the default host.
        _httpClient = new HttpClient
        {
            BaseAddress = baseUrl ?? new Uri("https://core.tordavan.org")
        };
        _jsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, allowIntegerValues: true) }
        };
    }

    /// <summary>
    /// Инициализирует новый экземпляр <see cref="TordaVanApiClient"/> с кастомным <see cref="HttpClient"/>.
    /// </summary>
    /// <param name="httpClient">Экземпляр HttpClient с уже настроенными BaseAddress и обработчиками.</param>
    public TordaVanApiClient(HttpClient httpClient)
    {
        // This HttpClient needs a BaseAddress, since requests use a relative path; without one,
        // SendAsync throws and the call returns that exception text as ErrorMessage.
        _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        _jsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            Converters = { new JsonStringEnumConverter(JsonNamingPolicy.CamelCase, allowIntegerValues: true) }
        };
    }
    
    /// <summary>
    /// Called on every CreateOrderAsync with that request's own headers, so the shared default
    /// headers of this client stay untouched for its concurrent users.
    /// </summary>
    private static void ConfigureRequestHeaders(HttpRequestHeaders headers, string apiToken)
    {
        headers.Authorization = 
            new AuthenticationHeaderValue("Bearer", apiToken);
        headers.Accept.Add(
            new MediaTypeWithQualityHeaderValue("application/json"));
    }

    /// <summary>
    /// Создает новый перевод.
    /// </summary>
    /// <param name="apiToken">Токен шлюза</param>
    /// <param name="request">Параметры перевода.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    /// <returns>Созданный перевод.</returns>
    /// <exception cref="ArgumentNullException">Если <paramref name="request"/> равен null.</exception>
    public async Task<ApiResponse<OrderResponse>> CreateOrderAsync(
        string apiToken,
        OrderRequest request,
        CancellationToken cancellationToken = default)
    {
        // This check runs before the try block, so a null request is the one failure not turned
        // into an ApiResponse.
        ArgumentNullException.ThrowIfNull(request, nameof(request));
        
        // The token passed per call is the bearer token of this single request.
        var message = new HttpRequestMessage(HttpMethod.Post, "/api/Orders")
        {
            Content = JsonContent.Create(request, options: _jsonOptions)
        };
        ConfigureRequestHeaders(message.Headers, apiToken);

        try
        {
            // SendAsync buffers the whole body by default, so the content below can be read twice:
            // once as Order and again as RawResponse.
            HttpResponseMessage? response = await _httpClient.SendAsync(
                message,
                cancellationToken);

            if (response.IsSuccessStatusCode)
            {
                // The body is read as the Order itself and then wrapped in OrderResponse; a
                // literal null body gives null here, while malformed JSON throws into the catch.
                Order? order = await response.Content.ReadFromJsonAsync<Order>(_jsonOptions, cancellationToken);
                if (order == null)
                {
                    return new ApiResponse<OrderResponse>()
                    {
                         Result = null,
                         ErrorMessage = "Не удалось десериализовать ответ от API",
                         RawResponse = await response.Content.ReadAsStringAsync(cancellationToken)
                    };
                }
                return new ApiResponse<OrderResponse>
                {
                    Result = new OrderResponse() { Order = order },
                    RawResponse = await response.Content.ReadAsStringAsync(cancellationToken)
                };
            }
            
            string errorContent = await response.Content.ReadAsStringAsync(cancellationToken);

            // An empty or non-JSON error body makes Deserialize throw, so that case ends in the
            // catch with RawResponse null.
            ErrorResponse? errorResponse = JsonSerializer.Deserialize<ErrorResponse>(errorContent, _jsonOptions);

            // Only the first error is surfaced: errors [A, B] give A's code and message, and B
            // remains visible only in RawResponse.
            ApiError? apiError = errorResponse?.Errors?.FirstOrDefault();
            
            if (apiError != null)
            {
                 return new ApiResponse<OrderResponse>
                {
                    Result = null,
                    ErrorCode = apiError.Code,
                    ErrorMessage = apiError.Message,
                    RawResponse = errorContent
                };
            }
            
            // An error body without an errors list, such as one with only a title, gets the
            // generic code Api.Error and no message.
            return new ApiResponse<OrderResponse>
            {
                Result = null,
                ErrorCode = "Api.Error",
                ErrorMessage = null,
                RawResponse = errorContent
            };
        }
        catch (Exception ex)
        {
            // Network failures, cancellation and deserialization errors all end here; the full
            // exception text becomes ErrorMessage and ErrorCode stays null.
            return new ApiResponse<OrderResponse>
            {
                Result = null,
                ErrorMessage = ex.ToString(),
                RawResponse = null
            };
        }
    }

    public void Dispose()
    {
        // This also disposes an HttpClient passed to the second constructor, so the caller must
        // not use it afterward.
        _httpClient.Dispose();
    }
}
