// Stand-in for Furion (outside code not served here): [UnitOfWork] runs an HTTP action in one transaction of the
// IUnitOfWork the program registers over its database client.
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;

namespace Furion.DatabaseAccessor;

/// <summary>One database transaction; implemented by the program over its database client.</summary>
public interface IUnitOfWork
{
    Task BeginAsync(CancellationToken ct);
    Task CommitAsync(CancellationToken ct);
    Task RollbackAsync(CancellationToken ct);
}

/// <summary>
/// On an HTTP action: begin a transaction of the request's IUnitOfWork (when one is registered), commit when the
/// action ends without exception, roll back otherwise. No effect on direct (non-HTTP) calls.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class UnitOfWorkAttribute : Attribute, IAsyncActionFilter
{
    public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
    {
        var uow = context.HttpContext.RequestServices.GetService<IUnitOfWork>();
        if (uow == null) { await next(); return; }
        var ct = context.HttpContext.RequestAborted;
        await uow.BeginAsync(ct);
        ActionExecutedContext executed;
        try { executed = await next(); }
        catch { await uow.RollbackAsync(CancellationToken.None); throw; }
        if (executed.Exception == null || executed.ExceptionHandled) await uow.CommitAsync(CancellationToken.None);
        else await uow.RollbackAsync(CancellationToken.None);
    }
}
