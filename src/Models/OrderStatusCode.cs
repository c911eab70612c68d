/*
 * Order states with explicit numeric values; an unset value defaults to Pending, which is zero.
 */
namespace WelneLor.Models;

public enum OrderStatusCode
{
    Pending = 0,
    Expired = 1,
    Confirmed = 2,
    Canceled = 3,
    Finalized = 4,
    Refunded = 5
}
