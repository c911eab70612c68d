using System.Text.Json;
using System.Text.Json.Serialization;

namespace WelneLor.Models;

/// <summary>
/// Статус заказа.
/// </summary>
[JsonConverter(typeof(OrderStatusJsonConverter))]
public readonly struct OrderStatus : IEquatable<OrderStatus>
{
    /// <summary>
    /// Статус: Ожидает подтверждения.
    /// </summary>
    public static readonly OrderStatus Pending = new(1, OrderStatusCode.Pending, "Ожидает подтверждения");

    /// <summary>
    /// Статус: Вышло время ожидания.
    /// </summary>
    public static readonly OrderStatus Expired = new(2, OrderStatusCode.Expired, "Вышло время ожидания");

    /// <summary>
    /// Статус: Подтверждена.
    /// </summary>
    public static readonly OrderStatus Confirmed = new(3, OrderStatusCode.Confirmed, "Подтверждена");

    /// <summary>
    /// Статус: Отменена.
    /// </summary>
    public static readonly OrderStatus Canceled = new(4, OrderStatusCode.Canceled, "Отменена");

    /// <summary>
    /// Статус: Исполнена.
    /// </summary>
    public static readonly OrderStatus Finalized = new(5, OrderStatusCode.Finalized, "Исполнена");

    /// <summary>
    /// Статус: Возвращена.
    /// </summary>
    public static readonly OrderStatus Refunded = new(6, OrderStatusCode.Refunded, "Возвращена");

    /// <summary>
    /// Id статуса.
    /// </summary>
    [JsonPropertyName("id")]
    public int Id { get; }

    /// <summary>
    /// Код статуса.
    /// </summary>
    [JsonPropertyName("code")]
    public OrderStatusCode Code { get; }

    /// <summary>
    /// Название статуса.
    /// </summary>
    [JsonPropertyName("name")]
    public string Name { get; }

    /// <summary>
    /// Инициализирует новый экземпляр структуры <see cref="OrderStatus"/>.
    /// </summary>
    /// <param name="id">Id статуса.</param>
    /// <param name="code">Код статуса.</param>
    /// <param name="name">Название статуса.</param>
    public OrderStatus(int id, OrderStatusCode code, string name)
    {
        // Id and Code are stored without cross-checking, so an instance read from JSON may pair an
        // id with a code that the static instances do not.
        Id = id;
        Code = code;
        // A default OrderStatus built without this constructor has a null Name and Id 0, which
        // FromId never returns.
        Name = name ?? throw new ArgumentNullException(nameof(name));
    }

    /// <summary>
    /// Пытается преобразовать <see cref="OrderStatusCode"/> в соответствующий <see cref="OrderStatus"/>.
    /// </summary>
    /// <param name="code">Код статуса.</param>
    /// <returns>Соответствующий статус или null если преобразование невозможно.</returns>
    public static OrderStatus? FromCode(OrderStatusCode code) => code switch
    {
        OrderStatusCode.Pending   => Pending,
        OrderStatusCode.Expired   => Expired,
        OrderStatusCode.Confirmed => Confirmed,
        OrderStatusCode.Canceled  => Canceled,
        OrderStatusCode.Finalized => Finalized,
        OrderStatusCode.Refunded  => Refunded,
        _ => null
    };

    /// <summary>
    /// Пытается преобразовать строковый код статуса в соответствующий <see cref="OrderStatus"/>.
    /// </summary>
    /// <param name="code">Строковый код статуса.</param>
    /// <returns>Соответствующий статус или null если код не найден или неверный.</returns>
    public static OrderStatus? FromCode(string? code)
    {
        if (string.IsNullOrWhiteSpace(code))
            return null;

        // Enum.TryParse also accepts numeric strings, so "3" parses, and an out-of-range number
        // reaches the switch and yields null.
        if (Enum.TryParse<OrderStatusCode>(code, ignoreCase: true, out var parsedCode))
        {
            return FromCode(parsedCode);
        }

        return null;
    }

    /// <summary>
    /// Пытается преобразовать числовой id статуса в соответствующий <see cref="OrderStatus"/>.
    /// </summary>
    /// <param name="id">Id статуса (1-6).</param>
    /// <returns>Соответствующий статус или null если id не найден.</returns>
    public static OrderStatus? FromId(int id) => id switch
    {
        1 => Pending,
        2 => Expired,
        3 => Confirmed,
        4 => Canceled,
        5 => Finalized,
        6 => Refunded,
        _ => null
    };

    /// <summary>
    /// Определяет равенство двух значений <see cref="OrderStatus"/>.
    /// </summary>
    public bool Equals(OrderStatus other)
        => Id == other.Id && Code == other.Code;

    /// <summary>
    /// Определяет равенство текущего экземпляра с объектом.
    /// </summary>
    public override bool Equals(object? obj)
        => obj is OrderStatus other && Equals(other);

    /// <summary>
    /// Возвращает хеш-код для текущего значения.
    /// </summary>
    public override int GetHashCode()
        => HashCode.Combine(Id, Code);

    /// <summary>
    /// Возвращает строковое представление статуса.
    /// </summary>
    public override string ToString()
        => $"{Code} ({Name})";

    /// <summary>
    /// Оператор равенства.
    /// </summary>
    public static bool operator ==(OrderStatus left, OrderStatus right)
        => left.Equals(right);

    /// <summary>
    /// Оператор неравенства.
    /// </summary>
    public static bool operator !=(OrderStatus left, OrderStatus right)
        => !left.Equals(right);
}

/// <summary>
/// Конвертер для JSON сериализации и десериализации структуры <see cref="OrderStatus"/>.
/// </summary>
public class OrderStatusJsonConverter : JsonConverter<OrderStatus>
{
    /// <summary>
    /// Читает JSON и преобразует в <see cref="OrderStatus"/>.
    /// </summary>
    public override OrderStatus Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Status must be a JSON object; a plain string or number status from the gateway fails
        // here.
        if (reader.TokenType != JsonTokenType.StartObject)
            throw new JsonException("Expected StartObject token");

        int? id = null;
        string? code = null;
        string? name = null;

        while (reader.Read())
        {
            if (reader.TokenType == JsonTokenType.EndObject)
                break;

            if (reader.TokenType == JsonTokenType.PropertyName)
            {
                // Property names are matched case-insensitively; unknown properties are skipped
                // only when their value is a single token, since nested objects or arrays are not
                // skipped as a whole.
                string? propertyName = reader.GetString()?.ToLowerInvariant();
                reader.Read();

                switch (propertyName)
                {
                    case "id":
                        // Throws if id is not a JSON number that fits in an int.
                        id = reader.GetInt32();
                        break;
                    case "code":
                        code = reader.GetString();
                        break;
                    case "name":
                        name = reader.GetString();
                        break;
                }
            }
        }

        // All three properties must be present; a missing name is rejected even though equality
        // ignores it.
        if (id == null || string.IsNullOrWhiteSpace(code) || string.IsNullOrWhiteSpace(name))
            throw new JsonException("Missing required properties for OrderStatus");

        // The code text must match an OrderStatusCode member ignoring case, so new gateway codes
        // fail deserialization of the whole order.
        if (!Enum.TryParse<OrderStatusCode>(code, ignoreCase: true, out var orderStatusCode))
            throw new JsonException($"Unknown order status code: {code}");

        return new OrderStatus(id.Value, orderStatusCode, name);
    }

    /// <summary>
    /// Записывает <see cref="OrderStatus"/> в JSON.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, OrderStatus value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        writer.WriteNumber("id", value.Id);
        // The code is written upper-case while Read accepts any case, so a round trip keeps the
        // value but not the original casing.
        writer.WriteString("code", value.Code.ToString().ToUpperInvariant());
        writer.WriteString("name", value.Name);
        writer.WriteEndObject();
    }
}
