namespace WelneLor.Models;

/// <summary>
/// Структура, представляющая информацию о типе платежного инструмента.
/// </summary>
public readonly struct PaymentInstrumentType : IEquatable<PaymentInstrumentType>
{
    /// <summary>
    /// Id платежного инструмента.
    /// </summary>
    public int Id { get; }

    /// <summary>
    /// Код платежного инструмента.
    /// </summary>
    public PaymentInstrumentTypeCode Code { get; }

    /// <summary>
    /// Название платежного инструмента.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Инициализирует новый экземпляр структуры <see cref="PaymentInstrumentType"/>.
    /// </summary>
    /// <param name="id">Id платежного инструмента.</param>
    /// <param name="code">Код платежного инструмента.</param>
    /// <param name="name">Название платежного инструмента.</param>
    public PaymentInstrumentType(int id, PaymentInstrumentTypeCode code, string name)
    {
        Id = id;
        Code = code;
        // A null name throws; default values of this struct still have Name null and Id 0.
        Name = name ?? throw new ArgumentNullException(nameof(name));
    }

    /// <summary>
    /// Определяет равенство двух значений <see cref="PaymentInstrumentType"/>.
    /// </summary>
    public bool Equals(PaymentInstrumentType other)
        => Id == other.Id && Code == other.Code;

    /// <summary>
    /// Определяет равенство текущего экземпляра с объектом.
    /// </summary>
    public override bool Equals(object? obj)
        => obj is PaymentInstrumentType other && Equals(other);

    /// <summary>
    /// Возвращает хеш-код для текущего значения.
    /// </summary>
    public override int GetHashCode()
        => HashCode.Combine(Id, Code);

    /// <summary>
    /// Возвращает строковое представление платежного инструмента.
    /// </summary>
    public override string ToString()
        => $"{Code} ({Name})";

    /// <summary>
    /// Оператор равенства.
    /// </summary>
    public static bool operator ==(PaymentInstrumentType left, PaymentInstrumentType right)
        => left.Equals(right);

    /// <summary>
    /// Оператор неравенства.
    /// </summary>
    public static bool operator !=(PaymentInstrumentType left, PaymentInstrumentType right)
        => !left.Equals(right);
}
