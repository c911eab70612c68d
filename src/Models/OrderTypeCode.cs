/*
 * Order kinds with fixed numeric values; Customer is zero, the default.
 */
namespace WelneLor.Models;

public enum OrderTypeCode
{
    Customer = 0,
    Test = 1
}
