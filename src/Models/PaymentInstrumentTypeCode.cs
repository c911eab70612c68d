/*
 * Payment instrument kinds; Card is zero, so an unset value reads as Card.
 */
namespace WelneLor.Models;

public enum PaymentInstrumentTypeCode
{
    Card = 0,
    Qr = 1
}
