// Tables of other platform modules that the requisition code reads (only the members it uses). The warehouse does not
// own them; marked [OtherModuleTable]: named without the warehouse prefix, created empty at start only where missing.
namespace RenneVik.Warehouse.DataEntity;

/// <summary>申领明细（按月分表 ApplyDetail_yyyyMM）</summary>
[SugarTable("ApplyDetail", "申领明细"), OtherModuleTable]
public class ApplyDetail
{
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
    [SugarColumn] public long ApplyListId { get; set; }
    [SugarColumn] public decimal ApplyNum { get; set; }
}

/// <summary>借用明细（按月分表 ApplyBorrow_yyyyMM）</summary>
[SugarTable("ApplyBorrow", "借用明细"), OtherModuleTable]
public class ApplyBorrow
{
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
    [SugarColumn] public long ApplyListId { get; set; }
    [SugarColumn] public decimal ApplyNum { get; set; }
    [SugarColumn] public decimal ReturnNum { get; set; }
}

/// <summary>待申领物品</summary>
[SugarTable("WaitingApplyItem", "待申领物品"), OtherModuleTable]
public class WaitingApplyItem
{
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
    [SugarColumn] public long ProjectId { get; set; }
    [SugarColumn] public long CompoundId { get; set; }
    [SugarColumn] public long MaterialInfoId { get; set; }
    [SugarColumn] public long ApplyPersonNotifyId { get; set; }
    [SugarColumn] public string Position { get; set; }
    [SugarColumn] public DateTime? NeedDate { get; set; }
    [SugarColumn] public decimal Num { get; set; }
    [SugarColumn] public bool IsCreate { get; set; }
    [SugarColumn] public bool IsCheck { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialInfoId))] public WaitingMaterialInfo MaterialInfo { get; set; }
}

/// <summary>待申领物品的物料信息</summary>
[SugarTable("WaitingMaterialInfo", "待申领物料信息"), OtherModuleTable]
public class WaitingMaterialInfo
{
    [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
    [SugarColumn] public string CodeName { get; set; }
    [SugarColumn] public string Model { get; set; }
    [SugarColumn] public string Unique { get; set; }
}
