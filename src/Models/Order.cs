#nullable disable
using System.Text.Json.Serialization;

namespace WelneLor.Models;

/// <summary>
/// Представляет заказ.
/// </summary>
public class Order
{
    /// <summary>
    /// Id.
    /// </summary>
    public Guid Id { get; init; }
    
    /// <summary>
    /// Ссылка на форму оплаты.
    /// </summary>
    public Uri PayFormUrl { get; init; }

    /// <summary>
    /// Дата и время создания.
    /// </summary>
    public DateTime CreatedAtUtc { get; init; }

    /// <summary>
    /// Дата и время обновления.
    /// </summary>
    public DateTime UpdatedAtUtc { get; init; }

    /// <summary>
    /// Дата и время истечения срока жизни.
    /// </summary>
    public DateTime ExpiresAtUtc { get; init; }

    /// <summary>
    /// Код статуса.
    /// </summary>
    public OrderStatus Status { get; init; }

    /// <summary>
    /// Тип заказа.
    /// </summary>
    public OrderTypeInfo Type { get; init; }
    
    /// <summary>
    /// Тип трафика.
    /// </summary>
    public TrafficTypeInfo TrafficType { get; init; }

    /// <summary>
    /// Внешний Id заказа.
    /// </summary>
    public string ExternalId { get; init; }

    /// <summary>
    /// Внешний Id клиента.
    /// </summary>
    public string ExternalClientId { get; init; }

    /// <summary>
    /// Запрашиваемая сумма.
    /// </summary>
    public decimal RequestedAmount { get; init; }
    
    /// <summary>
    /// Сумма.
    /// </summary>
    public decimal Amount { get; init; }
    
    /// <summary>
    /// Валюта.
    /// </summary>
    public CurrencyInfo Currency { get; init; }

    /// <summary>
    /// Информация о платежном инструменте.
    /// </summary>
    public PaymentInstrumentInfo PaymentInstrument { get; init; }

    /// <summary>
    /// Информация о платежной операции.
    /// </summary>
    public PaymentInfo PaymentInfo { get; init; }
}

public class TrafficTypeInfo
{
    /// <summary>
    /// Id.
    /// </summary>
    public int Id { get; init; }
    
    /// <summary>
    /// Код.
    /// </summary>
    public string Code { get; init; }

    /// <summary>
    /// Название.
    /// </summary>
    public string Name { get; init; }
}

public class CurrencyInfo
{
    /// <summary>
    /// Id.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Код.
    /// </summary>
    public string Code { get; init; }

    /// <summary>
    /// Название на английском.
    /// </summary>
    public string NameEng { get; init; }

    /// <summary>
    /// Название на русском.
    /// </summary>
    public string NameRus { get; init; }
}

public class PaymentInstrumentInfo
{
    /// <summary>
    /// Тип платежного инструмента.
    /// </summary>
    public PaymentInstrumentType Type { get; init; }

    /// <summary>
    /// Страна.
    /// </summary>
    public CountryInfo Country { get; init; }

    /// <summary>
    /// Банк.
    /// </summary>
    public BankInfo Bank { get; init; }

    /// <summary>
    /// Банковская карта.
    /// </summary>
    public CardInfo Card { get; init; }
    
    /// <summary>
    /// Слот QR кода.
    /// </summary>
    public QrInfo Qr { get; init; }
}

public class CountryInfo
{
    /// <summary>
    /// Id.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Код.
    /// </summary>
    public string Code { get; init; }

    /// <summary>
    /// Название.
    /// </summary>
    public string Name { get; init; }
}

public class BankInfo
{
    /// <summary>
    /// Id.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Код.
    /// </summary>
    public string Code { get; init; }

    /// <summary>
    /// Название.
    /// </summary>
    public string Name { get; init; }

    /// <summary>
    /// Id страны.
    /// </summary>
    public int CountryId { get; init; }
}

public class CardInfo
{
    /// <summary>
    /// Имя владельца.
    /// </summary>
    public string HolderName { get; init; }

    /// <summary>
    /// Номер банковской карты.
    /// </summary>
    public string Number { get; init; }

    /// <summary>
    /// Номер телефона.
    /// </summary>
    public long? Phone { get; init; }

    /// <summary>
    /// Номер счета.
    /// </summary>
    public string AccountNumber { get; init; }
}

public class QrInfo
{
    /// <summary>
    /// Текстовое содержимое QR-кода.
    /// </summary>
    public string Content { get; init; }

    /// <summary>
    /// Картинка в формате png Base-64.
    /// </summary>
    public string Url { get; init; }
}

/// <summary>
/// Going by the names, GrossAmount is SourceAmount times ExchangeRate and NetAmount is GrossAmount
/// minus FeeAmount, e.g. 100 at rate 0.5 gives 50, fee rate 2 percent gives 1, net 49; this class
/// does not enforce it.
/// </summary>
public class PaymentInfo
{
    /// <summary>
    /// Размер транзакции.
    /// </summary>
    public decimal SourceAmount { get; init; }
    
    /// <summary>
    /// Исходная валюта.
    /// </summary>
    public CurrencyInfo SourceCurrency { get; init; }

    /// <summary>
    /// Курс обменна SourceCurrency -> TargetCurrency
    /// </summary>
    public decimal ExchangeRate { get; init; }
    
    /// <summary>
    /// Валюта расчета.
    /// </summary>
    public CurrencyInfo TargetCurrency { get; init; }

    /// <summary>
    /// Кол-во в валюте расчетов.
    /// </summary>
    public decimal GrossAmount { get; init; }

    /// <summary>
    /// Процент комиссии платежной операции.
    /// </summary>
    public decimal FeeRate { get; init; }

    /// <summary>
    /// Сумма в валюте шлюза.
    /// </summary>
    public decimal FeeAmount { get; init; }
    
    /// <summary>
    /// Сумма в валюте шлюза.
    /// </summary>
    public decimal NetAmount { get; init; }
}
