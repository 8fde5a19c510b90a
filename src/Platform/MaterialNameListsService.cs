/*
 * Loads material records for a set of ids in one repository query and returns them keyed by id.
 * When asked, it also fails if any requested id has no record.
 */
using Furion.DependencyInjection;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Warehouse.DataEntity;

namespace RenneVik.Service;

/// <summary>物料清单：按 id 批量读取</summary>
public interface IMaterialNameListsService
{
    /// <summary>按 id 读取物料；requiredCheck 时有 id 不存在即报错</summary>
    Task<Dictionary<long, MaterialNameList>> GetListByIdsAsync(List<long> ids, bool requiredCheck = false, CancellationToken cancellationToken = default);
}

/// <summary>物料清单：读仓库的物料表</summary>
public class MaterialNameListsService(ISqlSugarRepository<MaterialNameList> repository) : IMaterialNameListsService, IScoped
{
    public async Task<Dictionary<long, MaterialNameList>> GetListByIdsAsync(List<long> ids, bool requiredCheck = false, CancellationToken cancellationToken = default)
    {
        var items = await repository.GetListAsync(it => ids.Contains(it.Id), cancellationToken).ConfigureAwait(false);
        // Duplicate ids are collapsed before comparing. For example, ids [5, 5, 7] with only 5
        // stored gives 2 against 1 and throws NoFoundData, while an empty id list matches zero
        // rows and passes.
        if (requiredCheck && ids.Distinct().Count() != items.Count) throw Oops.Oh(ErrorCode.NoFoundData);
        return items.ToDictionary(it => it.Id);
    }
}
