#nullable disable
using System.Text.Json.Serialization;

namespace WelneLor.Models;

/// <summary>
/// Запрос на создание заказа.
/// </summary>
public class OrderRequest
{
    /// <summary>
    /// Тип заказа.
    /// </summary>
    public string OrderType { get; init; }

    /// <summary>
    /// Валюта.
    /// </summary>
    public string Currency { get; init; }

    /// <summary>
    /// Сумма.
    /// </summary>
    public decimal Amount { get; init; }

    /// <summary>
    /// Тип платежного инструмента.
    /// </summary>
    public string PaymentInstrumentType { get; init; }

    /// <summary>
    /// Тип трафика.
    /// </summary>
    public string TrafficTypeCode { get; init; }

    /// <summary>
    /// Код страны.
    /// </summary>
    public string CountryCode { get; init; }

    /// <summary>
    /// Код банка плательщика.
    /// </summary>
    public string PayerBankCode { get; init; }

    /// <summary>
    /// Код банка шлюза.
    /// </summary>
    public string BankCode { get; init; }
    
    /// <summary>
    /// Внешний Id заказа.
    /// </summary>
    public string ExternalId { get; init; }

    /// <summary>
    /// Внешний Id клиента.
    /// </summary>
    public string ExternalClientId { get; init; }
}

/// <summary>
/// Ответ на запрос при создании заказа.
/// </summary>
public record OrderResponse
{
    /// <summary>
    /// Заказ.
    /// </summary>
    public required Order Order { get; init; }
}
