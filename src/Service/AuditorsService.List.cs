using RenneVik.Warehouse.DataEntity;

namespace RenneVik.Warehouse.Service;

public partial class AuditorsService
{
    /// <summary>
    /// 当前项目指定场景的有效审核人员，按角色顺序
    /// </summary>
    private async Task<List<Auditor>> GetListPrivateAsync(long sceneId, CancellationToken cancellationToken = default) =>
        await repository.AsQueryable()
            .Includes(x => x.Role)
            .Where(x => x.SceneId == sceneId && x.ProjectId == User.ProjectId && !x.IsDisabled)
            .OrderBy(x => x.Role.Sequence, OrderByType.Asc)
            .Select(x => new Auditor { Id = x.PersonnelId, Name = x.Name, Sequence = x.Role.Sequence, RoleId = x.RoleId, IsApprover = x.IsApprover })
            .ToListAsync(cancellationToken).ConfigureAwait(false);
}
