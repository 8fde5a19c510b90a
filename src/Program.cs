using System.Reflection;
using Furion;
using LinqToDB;
using LinqToDB.Data;
using RenneVik.Attributes;
using Furion.DatabaseAccessor;
using RenneVik.DataAccess.SqlSugar;
using RenneVik.Warehouse.Config;
using RenneVik.Warehouse.DataEntity;
using SqlSugar;

var builder = WebApplication.CreateBuilder(args);
var connectionString = builder.Configuration.GetConnectionString("Default")
    ?? throw new InvalidOperationException("ConnectionStrings:Default is not set");

// Mapster rules of Mapper/AutoMapper.cs (an IRegister).
TypeAdapterConfig.GlobalSettings.Scan(typeof(Program).Assembly);

SugarMapping.TablePrefix = "wh_";
SugarMapping.TakesPrefix = type => type.GetCustomAttribute<OtherModuleTableAttribute>() == null;
builder.Services.AddFurionStandIn(typeof(Program).Assembly);
builder.Services.AddScoped(_ => SqlSugarUnitOfWork.CreateClient(connectionString));
builder.Services.AddScoped(typeof(ISqlSugarRepository<>), typeof(SqlSugarRepository<>));
builder.Services.AddScoped<IUnitOfWork, SqlSugarUnitOfWork>();
builder.Services.AddSingleton(builder.Configuration.GetSection(nameof(RebarMatchConfig)).Get<RebarMatchConfig>()!);
builder.Services.AddSingleton(builder.Configuration.GetSection(nameof(ConcreteMatchConfig)).Get<ConcreteMatchConfig>()!);

// Message bus: CAP with its PostgreSQL storage over the in-process transport; every subscriber class registered once.
builder.Services.AddCap(options =>
{
    options.UsePostgreSql(connectionString);
    options.UseInProcessQueue();
});
foreach (var subscriber in typeof(Program).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && typeof(ICapSubscribe).IsAssignableFrom(t)))
    builder.Services.AddTransient(subscriber);

var app = builder.Build();

// Create every missing table of the [SysTable] entities, with their indexes, and of the other modules' tables the
// warehouse reads ([OtherModuleTable], unprefixed, created empty only where missing).
using (var connection = new DataConnection(new DataOptions().UsePostgreSQL(connectionString).UseMappingSchema(SugarMapping.Schema)))
{
    var entities = typeof(Program).Assembly.GetTypes()
        .Where(t => t.IsClass && !t.IsAbstract && (t.GetCustomAttribute<SysTableAttribute>() != null || t.GetCustomAttribute<OtherModuleTableAttribute>() != null))
        .ToArray();
    var codeFirst = new CodeFirst(connection);
    codeFirst.InitTables(entities);
    // The requisition module's detail tables are split by month (ApplyDetail_yyyyMM, ApplyBorrow_yyyyMM): this month's.
    foreach (var monthly in new[] { typeof(ApplyDetail), typeof(ApplyBorrow) })
        codeFirst.InitTable(monthly, SugarMapping.TableName(monthly, $"{monthly.Name}_{DateTime.Now:yyyyMM}"));
}

// What the stand-ins of other platform services answer (stubs/Platform/platform-data.json).
RenneVik.Warehouse.PlatformData.Load(app.Services, Path.Combine(AppContext.BaseDirectory, "platform-data.json"));

app.UseFurionStandIn();
app.Run();

public partial class Program { }
