using System.Text.Json.Serialization;

namespace WelneLor.Models;

/// <summary>
/// Вебхук уведомление об изменении заказа.
/// </summary>
public class WebhookNotification
{
    /// <summary>
    /// Имя события.
    /// </summary>
    [JsonPropertyName("Event")]
    public string Event { get; init; }

    /// <summary>
    /// Информация о заказе.
    /// </summary>
    [JsonPropertyName("Order")]
    public WebhookOrder Order { get; init; }

    /// <summary>
    /// Дата и время события.
    /// </summary>
    [JsonPropertyName("Timestamp")]
    public DateTime Timestamp { get; init; }
}
