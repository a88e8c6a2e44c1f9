namespace Renroza.Core;

/// <summary>
/// Outcome of an operation that returns no value: success, or an error message with the
/// exception that caused it, if any.
/// </summary>
public class EmptyResult
{
    public bool IsSuccess { get; protected set; }
    public string? Error { get; protected set; }
    public Exception? Exception { get; protected set; }

    public static EmptyResult Success() => new() { IsSuccess = true };

    public static EmptyResult Failure(string errorMessage, Exception? exception = null)
        => new() { IsSuccess = false, Error = errorMessage, Exception = exception };
}

/// <summary>
/// Outcome of an operation that returns a value on success.
/// </summary>
public class Result<T> : EmptyResult
{
    public T Value { get; protected set; } = default!;

    public static Result<T> Success(T value) => new() { IsSuccess = true, Value = value };

    public new static Result<T> Failure(string errorMessage, Exception? exception = null)
        => new() { IsSuccess = false, Error = errorMessage, Exception = exception };
}
