// Stand-in for the host's SYRENO SDK (SYRENO.Primitives.Results): only the members WelneLor calls.
namespace SYRENO.Primitives.Results
{
    public sealed record Error(string Code, string Message)
    {
        public static Error NotFound(string code, string message) => new(code, message);
    }

    public sealed class Result<T>
    {
        private readonly T? _value;

        internal Result(T? value, Error? error)
        {
            _value = value;
            Error = error;
        }

        public bool IsFailure => Error != null;

        public Error? Error { get; }

        public T Value => IsFailure
            ? throw new InvalidOperationException($"Result failed: {Error!.Code} {Error.Message}")
            : _value!;

        public static implicit operator Result<T>(T value) => new(value, null);
    }

    public static class Result
    {
        public static Result<T> Failure<T>(Error error) => new(default, error);
    }
}
