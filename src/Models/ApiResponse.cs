/*
 * Data shapes for API outcomes: ApiResponse holds a Result or error fields plus the raw body text,
 * and ErrorResponse with its ApiError list mirrors an error body.
 */
namespace WelneLor.Models;

public class ApiResponse<T> where T : class
{
    public T? Result { get; init; }
    public string? ErrorCode { get; init; }
    public string? ErrorMessage { get; init; }
    public string? RawResponse { get; init; }
}

public class ErrorResponse
{
    public string? Type { get; init; }
    public string? Title { get; init; }
    public int Status { get; init; }
    public IList<ApiError>? Errors { get; init; }
}

public class ApiError 
{
    public string? Code { get; init; }
    public string? Message { get; init; }
    public int Type { get; init; }
}
