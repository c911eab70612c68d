namespace WelneLor.Models;

/// <summary>
/// Структура, представляющая информацию о типе заказа.
/// </summary>
public readonly struct OrderTypeInfo : IEquatable<OrderTypeInfo>
{
    /// <summary>
    /// Id типа заказа.
    /// </summary>
    public int Id { get; }

    /// <summary>
    /// Код типа заказа.
    /// </summary>
    public OrderTypeCode Code { get; }

    /// <summary>
    /// Название типа заказа.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Инициализирует новый экземпляр структуры <see cref="OrderTypeInfo"/>.
    /// </summary>
    /// <param name="id">Id типа заказа.</param>
    /// <param name="code">Код типа заказа.</param>
    /// <param name="name">Название типа заказа.</param>
    public OrderTypeInfo(int id, OrderTypeCode code, string name)
    {
        Id = id;
        Code = code;
        // A null name throws; a default struct bypasses this and carries a null Name, which
        // ToString prints as empty.
        Name = name ?? throw new ArgumentNullException(nameof(name));
    }

    /// <summary>
    /// Определяет равенство двух значений <see cref="OrderTypeInfo"/>.
    /// </summary>
    public bool Equals(OrderTypeInfo other)
        => Id == other.Id && Code == other.Code;

    /// <summary>
    /// Определяет равенство текущего экземпляра с объектом.
    /// </summary>
    public override bool Equals(object? obj)
        => obj is OrderTypeInfo other && Equals(other);

    /// <summary>
    /// Возвращает хеш-код для текущего значения.
    /// </summary>
    public override int GetHashCode()
        => HashCode.Combine(Id, Code);

    /// <summary>
    /// Возвращает строковое представление типа заказа.
    /// </summary>
    public override string ToString()
        => $"{Code} ({Name})";

    /// <summary>
    /// Оператор равенства.
    /// </summary>
    public static bool operator ==(OrderTypeInfo left, OrderTypeInfo right)
        => left.Equals(right);

    /// <summary>
    /// Оператор неравенства.
    /// </summary>
    public static bool operator !=(OrderTypeInfo left, OrderTypeInfo right)
        => !left.Equals(right);
}
