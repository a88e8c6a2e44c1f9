using System.Text.Json;

namespace Renroza.Services;

/// <summary>
/// How a call to the online service ended, as ApiClient maps the reply (or its absence).
/// </summary>
public enum ApiRequestResult
{
    Success,
    Unauthorized,
    Forbidden,
    NotFound,
    BadRequest,
    NeedPremium_Feature,
    NeedPremium_TabLibrary,
    NeedPremium_PersonalTab,
    ServerError,
    Timeout,
    Cancelled,
    NoInternet,
    RefreshTokenFailed,
    UpgradeRequired,
    Exception
}

/// <summary>
/// The outcome of a call without its content. For 400, 401, 403 and 404 ApiClient keeps the raw
/// body in RawStringResponse; a 400 body is a BadRequestPayload unless the route says otherwise.
/// </summary>
public class ApiResult
{
    public ApiRequestResult Result { get; set; }

    public string? RawStringResponse { get; set; }

    public System.Exception? Exception { get; set; }

    public bool IsSuccess => Result == ApiRequestResult.Success;

    public bool IsBadRequest => Result == ApiRequestResult.BadRequest;

    /// <summary>
    /// The first error of a 400 body (BadRequestPayload), or null when there is none.
    /// </summary>
    public string? GetFirstError()
    {
        if (string.IsNullOrWhiteSpace(RawStringResponse))
            return null;

        try
        {
            var payload = JsonSerializer.Deserialize(RawStringResponse, JsonContext.Default.BadRequestPayload);
            return payload?.Errors.FirstOrDefault();
        }
        catch (JsonException)
        {
            return null;
        }
    }
}

public class ApiResult<T> : ApiResult
{
    public T? Content { get; set; }

    public ApiResult() { }

    public ApiResult(T content)
    {
        Result = ApiRequestResult.Success;
        Content = content;
    }

    public ApiResult(ApiRequestResult result)
    {
        Result = result;
    }

    public ApiResult(System.Exception exception)
    {
        Result = ApiRequestResult.Exception;
        Exception = exception;
    }
}
