/*
 * Event type names held as compile-time string constants, so they can serve as switch case labels
 * or attribute arguments.
 */
namespace WelneLor.Models;

public static class WebhookEventType
{
    public const string OrderConfirmed = "ORDER_CONFIRMED";
    public const string OrderExpired = "ORDER_EXPIRED";
    public const string OrderCanceled = "ORDER_CANCELED";
    public const string OrderFinalized = "ORDER_FINALIZED";
    public const string OrderRefunded = "ORDER_REFUNDED";
}
