/*
 * Not-found error for a provider bank code missing from the mapping.
 */
using SYRENO.Primitives.Results;

namespace WelneLor
{
    internal static class Errors
    {
        public static Error BankNotMapped(string code) => 
            Error.NotFound("BankNotMapped", $"Bank {code} is not mapped.");
    }
}
