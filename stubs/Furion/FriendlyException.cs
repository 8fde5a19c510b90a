// Stand-in for Furion (outside code not served here): friendly exceptions (Oops), [IfException] and the filter that
// turns them into HTTP answers: AppFriendlyException -> 400 { code, message }, anything else -> 500 { code: "500", message }.
using System.ComponentModel;
using System.Reflection;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;

namespace Furion.FriendlyException;

/// <summary>An error meant for the caller: answered as 400 with its code and message.</summary>
public class AppFriendlyException : Exception
{
    public AppFriendlyException(string message, object errorCode) : base(message)
    {
        ErrorMessage = message;
        ErrorCode = errorCode;
    }

    /// <summary>The code: an enum value (answered as its member name), a string, or null.</summary>
    public object ErrorCode { get; set; }
    public string ErrorMessage { get; set; }
}

public static class Oops
{
    /// <summary>
    /// From an enum error code (message = its [Description], else its name, formatted with args), a message
    /// (string or LocalizedString, formatted with args), or ("Key", "message") which gives code "Key".
    /// </summary>
    public static AppFriendlyException Oh(object errorMessageOrCode, params object[] args)
    {
        args ??= [];
        switch (errorMessageOrCode)
        {
            case Enum code:
                var name = code.ToString();
                var text = code.GetType().GetField(name)?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
                return new AppFriendlyException(Format(text, args), code);
            case string key when args.Length == 1 && args[0] is string message && !key.Contains('{'):
                return new AppFriendlyException(message, key);
            case LocalizedString localized:
                return new AppFriendlyException(Format(localized.Value, args), null);
            default:
                return new AppFriendlyException(Format(errorMessageOrCode?.ToString() ?? "", args), null);
        }
    }

    public static AppFriendlyException Bah(string errorMessage, params object[] args) => Oh(errorMessage ?? "", args);

    private static string Format(string text, object[] args)
    {
        if (args.Length == 0) return text;
        try { return string.Format(text, args); } catch (FormatException) { return text; }
    }
}

/// <summary>
/// On an action: an AppFriendlyException with this code gets this message; any other exception from the action
/// is answered as 400 with this code and message.
/// </summary>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public sealed class IfExceptionAttribute : Attribute
{
    public IfExceptionAttribute(object errorCode, string errorMessage)
    {
        ErrorCode = errorCode;
        ErrorMessage = errorMessage;
    }

    public object ErrorCode { get; }
    public string ErrorMessage { get; }
}

/// <summary>Global MVC exception filter giving the JSON error answers.</summary>
public sealed class FriendlyExceptionFilter : IExceptionFilter
{
    public void OnException(ExceptionContext context)
    {
        var ex = context.Exception is AggregateException { InnerExceptions.Count: 1 } agg ? agg.InnerException : context.Exception;
        var ifs = (context.ActionDescriptor as ControllerActionDescriptor)?.MethodInfo.GetCustomAttributes<IfExceptionAttribute>().ToArray() ?? [];
        int status;
        object code;
        string message;
        if (ex is AppFriendlyException friendly)
        {
            status = 400;
            code = friendly.ErrorCode;
            var match = code == null ? null : ifs.FirstOrDefault(a => Equals(a.ErrorCode, code) || a.ErrorCode?.ToString() == code.ToString());
            message = match?.ErrorMessage ?? friendly.ErrorMessage;
        }
        else if (ifs.Length > 0)
        {
            status = 400;
            code = ifs[0].ErrorCode;
            message = ifs[0].ErrorMessage;
        }
        else
        {
            status = 500;
            code = "500";
            message = ex.Message;
            context.HttpContext.RequestServices.GetService<ILogger<FriendlyExceptionFilter>>()?
                .LogError(ex, "Unhandled exception in {Action}", context.ActionDescriptor.DisplayName);
        }
        context.Result = new JsonResult(new ErrorBody(code?.ToString(), message)) { StatusCode = status };
        context.ExceptionHandled = true;
    }

    /// <summary>The JSON error body: { "code": ..., "message": ... }.</summary>
    public sealed record ErrorBody(string code, string message);
}
