// Tables of other platform modules that the stock-in code (InRecordService pieces, CheckinRecordService) reads; only
// the members it uses. The warehouse does not own them; those a served route reads are marked [OtherModuleTable]: named
// without the warehouse prefix, and created empty at start only where missing, so that the routes run on a stand-alone
// database. Supplier is read only by [NonAction] members and is not created.

namespace RenneVik.Project.DataEntity
{
    /// <summary>项目（项目模块）</summary>
    [SugarTable("Project", "项目"), OtherModuleTable]
    public class Project
    {
        /// <summary>
        /// Without IsIdentity, SqlSugar does not treat the key as database-generated, so a row
        /// inserted into this table must carry its own Id.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
        /// <summary>
        /// Length sets the column size only when the table is created here at start; an existing
        /// table keeps its own definition.
        /// </summary>
        [SugarColumn(Length = 200)] public string Name { get; set; }
        /// <summary>
        /// IsPlan is stored as an int, not a bool, so filters on it must compare integers.
        /// </summary>
        [SugarColumn(DefaultValue = "0")] public int IsPlan { get; set; }
        /// <summary>
        /// A column default of 0 is what joins on DeptId see for rows inserted without it.
        /// </summary>
        [SugarColumn(DefaultValue = "0")] public long DeptId { get; set; }
        /// <summary>
        /// OrganizationId has the same 0 default as DeptId.
        /// </summary>
        [SugarColumn(DefaultValue = "0")] public long OrganizationId { get; set; }
    }
}

namespace RenneVik.Warehouse.DataEntity
{
    /// <summary>用户（认证模块）</summary>
    [SugarTable("User", "用户"), OtherModuleTable]
    public class User
    {
        /// <summary>
        /// User is joined by this Id to put a name on records.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
        [SugarColumn(Length = 100)] public string Name { get; set; }
    }

    /// <summary>部门（组织模块）</summary>
    [SugarTable("Dept", "部门"), OtherModuleTable]
    public class Dept
    {
        [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
        [SugarColumn(Length = 100)] public string Name { get; set; }
    }

    /// <summary>供应商（供应链模块；入库价值明细）</summary>
    [SugarTable("Supplier", "供应商")]
    public class Supplier
    {
        [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
        [SugarColumn(Length = 200)] public string Name { get; set; }
    }

    /// <summary>采购汇总（采购模块；入库记录的入账信息）</summary>
    [SugarTable("PurchaseIntegrateSummary", "采购汇总"), OtherModuleTable]
    public class PurchaseIntegrateSummary
    {
        /// <summary>
        /// SqlSugar does not generate this key either.
        /// </summary>
        [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
        /// <summary>
        /// EntryRecordId ties a summary row to a stock-in record; it is 0 when not set.
        /// </summary>
        [SugarColumn(DefaultValue = "0")] public long EntryRecordId { get; set; }
        [SugarColumn(Length = 100)] public string InAccountNo { get; set; }
        /// <summary>
        /// LabNum is decimal, so quantities keep their fractions.
        /// </summary>
        [SugarColumn(DefaultValue = "0")] public decimal LabNum { get; set; }
    }

    /// <summary>物资批次（批次模块；一条入库记录的在库批次）</summary>
    [SugarTable("MaterialBatch", "物资批次"), OtherModuleTable]
    public class MaterialBatch
    {
        [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
        [SugarColumn(DefaultValue = "0")] public long InRecordId { get; set; }
        /// <summary>
        /// IsDelete is an int flag, so a soft-delete filter compares against integer values.
        /// </summary>
        [SugarColumn(DefaultValue = "0")] public int IsDelete { get; set; }
        /// <summary>
        /// SqlSugar stores an enum as its integer value by default, so the default "0" is the
        /// BatchStatus member numbered 0, if there is one.
        /// </summary>
        [SugarColumn(DefaultValue = "0")] public BatchStatus Status { get; set; }
    }

    /// <summary>人员（需求人）</summary>
    [SugarTable("Owner", "人员"), OtherModuleTable]
    public class Owner
    {
        [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
        [SugarColumn(Length = 100)] public string Name { get; set; }
    }

    /// <summary>静态配置</summary>
    [SugarTable("StaticConfig", "静态配置"), OtherModuleTable]
    public class StaticConfig
    {
        [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
        [SugarColumn(Length = 600)] public string Description { get; set; }
        /// <summary>
        /// Available is an int flag with default 0.
        /// </summary>
        [SugarColumn(DefaultValue = "0")] public int Available { get; set; }
    }

    /// <summary>入库明细（物资系统）：采购深化记录到库后的库位与数量</summary>
    [SugarTable("InDetail", "入库明细"), OtherModuleTable]
    public class InDetail
    {
        [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
        /// <summary>
        /// PurchaseDeepenId is nullable, so rows with no purchase link hold null, and an equality
        /// join on it drops them.
        /// </summary>
        [SugarColumn] public long? PurchaseDeepenId { get; set; }
        /// <summary>
        /// AvailableTime is null until a time is set.
        /// </summary>
        [SugarColumn] public DateTime? AvailableTime { get; set; }
        /// <summary>
        /// LocationId defaults to 0 when a row is written without a location.
        /// </summary>
        [SugarColumn(DefaultValue = "0")] public long LocationId { get; set; }
        /// <summary>
        /// Num is the quantity at that location and defaults to 0.
        /// </summary>
        [SugarColumn(DefaultValue = "0")] public decimal Num { get; set; }
    }

    /// <summary>客户（验收记录分页的客户名）</summary>
    [SugarTable("Customer", "客户"), OtherModuleTable]
    public class Customer
    {
        [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
        /// <summary>
        /// This table names its column CustomerName, not Name, so queries must use that property.
        /// </summary>
        [SugarColumn(Length = 200)] public string CustomerName { get; set; }
    }

    /// <summary>产品（验收记录分页的产品名）</summary>
    [SugarTable("Product", "产品"), OtherModuleTable]
    public class Product
    {
        [SugarColumn(IsPrimaryKey = true)] public long Id { get; set; }
        /// <summary>
        /// Likewise the column here is ProductName.
        /// </summary>
        [SugarColumn(Length = 200)] public string ProductName { get; set; }
    }
}
