// Tables of other platform modules that the stock-out, tool and trade-in code reads (only the members it uses). The
// warehouse does not own them; all are marked [OtherModuleTable]: named without the
// warehouse prefix, and created empty at start only where missing, so that the joins run on a stand-alone database.
namespace RenneVik.Warehouse.DataEntity;

/// <summary>班次（排班模块）</summary>
[SugarTable("Shift", "班次"), OtherModuleTable]
public class Shift
{
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
}

/// <summary>实验室</summary>
[SugarTable("Laboratory", "实验室"), OtherModuleTable]
public class Laboratory
{
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
    [SugarColumn(Length = 150)] public string Name { get; set; }
}

/// <summary>物料类别（树：Pid 为上级）</summary>
[SugarTable("MaterialCategory", "物料类别"), OtherModuleTable]
public class MaterialCategory
{
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
    [SugarColumn(DefaultValue = "0")] public long Pid { get; set; }
    [SugarColumn(DefaultValue = "1")] public StatusEnum Status { get; set; }
}

/// <summary>物资（工具）安全检查记录</summary>
[SugarTable("MaterialSafetyCheck", "物资安全检查"), OtherModuleTable]
public class MaterialSafetyCheck
{
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
    [SugarColumn(DefaultValue = "0")] public long OutRecordId { get; set; }
    [SugarColumn] public DateTime CheckDate { get; set; }
    [SugarColumn(Length = 600)] public string ConclusionText { get; set; }
}

/// <summary>出库记录（申领模块；生成出库单时读取）</summary>
[SugarTable("OutboundRecord", "出库记录"), OtherModuleTable]
public class OutboundRecord
{
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
    [SugarColumn] public long ApplyId { get; set; }
}

/// <summary>申领单（申领模块；生成出库单时读取）</summary>
[SugarTable("ApplyInfo", "申领单"), OtherModuleTable]
public class ApplyInfo
{
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
    [SugarColumn] public long CreateBy { get; set; }
    [SugarColumn] public long ProjectId { get; set; }
}
