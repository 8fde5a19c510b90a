// Stand-in for SqlSugar (not served here): reads the Sugar attributes into a linq2db mapping and creates
// missing tables (SqlSugar's code-first). Naming: table = prefix + snake_case(SugarTable name),
// column = snake_case(ColumnName ?? property name).
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;
using LinqToDB.Metadata;

namespace SqlSugar;

public static class SugarMapping
{
    /// <summary>Prefix put before every table name; the host sets it before the first query.</summary>
    public static string TablePrefix { get; set; } = "";

    /// <summary>Whether a type's table takes the prefix (the host leaves other modules' tables unprefixed).</summary>
    public static Func<Type, bool> TakesPrefix { get; set; } = _ => true;

    private static readonly Lazy<MappingSchema> _schema = new(() =>
    {
        var schema = new MappingSchema("SqlSugarStandIn");
        schema.AddMetadataReader(new SugarMetadataReader());
        return schema;
    });

    public static MappingSchema Schema => _schema.Value;

    public static string SnakeCase(string name)
    {
        if (string.IsNullOrEmpty(name)) return name;
        var s = Regex.Replace(name, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", "_");
        return s.Replace("__", "_").ToLowerInvariant();
    }

    public static string TableName(Type type) => TableName(type, type.GetCustomAttribute<SugarTable>(true)?.TableName ?? type.Name);

    /// <summary>The table name of a type's table stored under another name (e.g. a month's split table).</summary>
    public static string TableName(Type type, string name) => (TakesPrefix(type) ? TablePrefix : "") + SnakeCase(name);

    public static string ColumnName(PropertyInfo property)
    {
        var column = property.GetCustomAttribute<SugarColumn>(true);
        return SnakeCase(column?.ColumnName ?? property.Name);
    }

    public static bool IsColumn(PropertyInfo property)
    {
        if (property.GetCustomAttribute<Navigate>(true) != null) return false;
        var column = property.GetCustomAttribute<SugarColumn>(true);
        // In this stub a property counts as a column only if it carries a SugarColumn attribute.
        // SqlSugar maps every public property that is not marked IsIgnore or Navigate, even
        // without SugarColumn. Read's NotColumnAttribute and the table's IsColumnAttributeRequired
        // hold the linq2db mapping to the same rule here.
        return column is { IsIgnore: false } && property.CanWrite && property.GetIndexParameters().Length == 0;
    }

    public static IEnumerable<PropertyInfo> Columns(Type type) =>
        type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(IsColumn);

    public static PropertyInfo PrimaryKey(Type type) =>
        Columns(type).FirstOrDefault(p => p.GetCustomAttribute<SugarColumn>(true).IsPrimaryKey);

    /// <summary>The "Prop=const" fragment of a Navigate whereSql, as a predicate on the other entity.</summary>
    internal static Expression NavigatePredicate(Type thisType, Type otherType, string whereSql)
    {
        var parts = whereSql.Split('=', 2);
        var prop = otherType.GetProperty(parts[0].Trim())!;
        var pThis = Expression.Parameter(thisType, "t");
        var pOther = Expression.Parameter(otherType, "o");
        var type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
        var value = type.IsEnum ? Enum.Parse(type, parts[1].Trim()) : Convert.ChangeType(parts[1].Trim(), type);
        var body = Expression.Equal(Expression.Property(pOther, prop), Expression.Constant(value, prop.PropertyType));
        return Expression.Lambda(body, pThis, pOther);
    }
}

/// <summary>Gives linq2db the table, column and association attributes that the Sugar attributes describe.</summary>
internal sealed class SugarMetadataReader : IMetadataReader
{
    private readonly ConcurrentDictionary<(Type, MemberInfo), MappingAttribute[]> _cache = new();

    public MappingAttribute[] GetAttributes(Type type)
    {
        if (type.GetCustomAttribute<SugarTable>(true) == null) return [];
        return [new TableAttribute(SugarMapping.TableName(type)) { IsColumnAttributeRequired = true }];
    }

    public MappingAttribute[] GetAttributes(Type type, MemberInfo memberInfo) =>
        _cache.GetOrAdd((type, memberInfo), key => Read(key.Item1, key.Item2));

    private static MappingAttribute[] Read(Type type, MemberInfo memberInfo)
    {
        if (memberInfo is not PropertyInfo property || type.GetCustomAttribute<SugarTable>(true) == null) return [];
        var navigate = property.GetCustomAttribute<Navigate>(true);
        if (navigate != null) return [Association(type, property, navigate)];
        var sugar = property.GetCustomAttribute<SugarColumn>(true);
        if (sugar == null || sugar.IsIgnore) return [new NotColumnAttribute()];
        var clr = property.PropertyType;
        var underlying = Nullable.GetUnderlyingType(clr) ?? clr;
        var column = new ColumnAttribute(SugarMapping.ColumnName(property))
        {
            IsPrimaryKey = sugar.IsPrimaryKey,
            IsIdentity = sugar.IsIdentity,
            SkipOnUpdate = sugar.IsOnlyIgnoreUpdate,
            CanBeNull = !sugar.IsPrimaryKey && (!clr.IsValueType || Nullable.GetUnderlyingType(clr) != null),
        };
        if (IsJson(clr))
        {
            column.DataType = DataType.Text;
            column.CanBeNull = true;
            var converter = (IValueConverter)Activator.CreateInstance(typeof(JsonColumnConverter<>).MakeGenericType(clr))!;
            return [column, new ValueConverterAttribute { ValueConverter = converter }];
        }
        if (underlying == typeof(string) && sugar.Length > 0) { column.DataType = DataType.NVarChar; column.Length = sugar.Length; }
        else if (underlying == typeof(string)) column.DataType = DataType.Text;
        else if (underlying == typeof(decimal)) { column.DataType = DataType.Decimal; column.Precision = 18; column.Scale = sugar.DecimalDigits > 0 ? sugar.DecimalDigits : 4; }
        else if (underlying.IsEnum) column.DataType = DataType.Int32;
        return [column];
    }

    private static AssociationAttribute Association(Type type, PropertyInfo property, Navigate navigate)
    {
        var other = property.PropertyType.IsGenericType && property.PropertyType.GetGenericTypeDefinition() == typeof(List<>)
            ? property.PropertyType.GetGenericArguments()[0]
            : property.PropertyType;
        var association = new AssociationAttribute { CanBeNull = true };
        if (navigate.NavigateType == NavigateType.OneToOne)
        {
            association.ThisKey = navigate.Name;
            association.OtherKey = SugarMapping.PrimaryKey(other)?.Name;
        }
        else
        {
            association.OtherKey = navigate.Name;
            association.ThisKey = navigate.Name2 ?? SugarMapping.PrimaryKey(type)?.Name;
        }
        if (!string.IsNullOrWhiteSpace(navigate.WhereSql))
            association.Predicate = SugarMapping.NavigatePredicate(type, other, navigate.WhereSql);
        return association;
    }

    /// <summary>Collections and dictionaries held in one column are stored as JSON text.</summary>
    private static bool IsJson(Type type) => type != typeof(string) && typeof(System.Collections.IEnumerable).IsAssignableFrom(type);

    public MemberInfo[] GetDynamicColumns(Type type) => [];

    public string GetObjectID() => "." + nameof(SugarMetadataReader) + ".";
}

/// <summary>Stores a collection-typed column as JSON text.</summary>
internal sealed class JsonColumnConverter<T>() : ValueConverter<T, string>(
    value => value == null ? null : System.Text.Json.JsonSerializer.Serialize(value, (System.Text.Json.JsonSerializerOptions)null),
    text => string.IsNullOrEmpty(text) ? default : System.Text.Json.JsonSerializer.Deserialize<T>(text, (System.Text.Json.JsonSerializerOptions)null),
    true);

/// <summary>Creates the missing tables of the given entity types, with their SugarIndex indexes.</summary>
public class CodeFirst
{
    private readonly DataConnection _connection;

    public CodeFirst(DataConnection connection) => _connection = connection;

    public void InitTables(params Type[] types)
    {
        foreach (var type in types) InitTable(type, SugarMapping.TableName(type));
    }

    /// <summary>Creates a type's table under the given name (e.g. a month's split table) where missing.</summary>
    public void InitTable(Type type, string table)
    {
        var exists = _connection.Execute<int>(
            "SELECT COUNT(*)::int FROM information_schema.tables WHERE table_schema = current_schema() AND table_name = @name",
            new DataParameter("name", table)) > 0;
        if (exists)
        {
            AddMissingColumns(type, table);
            return;
        }
        CreateTable(type, table);
        foreach (var property in SugarMapping.Columns(type)) SetDefault(table, property);
        foreach (var index in type.GetCustomAttributes<SugarIndexAttribute>(true))
        {
            var name = index.IndexName.Replace("{table}", table);
            if (!name.Contains(table)) name = $"{name}_{table}";
            var columns = string.Join(", ", index.IndexFields.Select(f =>
                $"\"{SugarMapping.ColumnName(type.GetProperty(f.Key)!)}\"{(f.Value == OrderByType.Desc ? " DESC" : "")}"));
            _connection.Execute($"CREATE {(index.IsUnique ? "UNIQUE " : "")}INDEX IF NOT EXISTS \"{name}\" ON \"{table}\" ({columns})");
        }
    }

    private void CreateTable(Type type, string table) =>
        typeof(CodeFirst).GetMethod(nameof(CreateTable), 1, BindingFlags.NonPublic | BindingFlags.Instance, null, [typeof(string)], null)!
            .MakeGenericMethod(type).Invoke(this, [table]);

    private void CreateTable<T>(string table) where T : class => _connection.CreateTable<T>(tableName: table, tableOptions: TableOptions.CheckExistence);

    private void SetDefault(string table, PropertyInfo property)
    {
        var column = property.GetCustomAttribute<SugarColumn>(true);
        if (column.DefaultValue == null || column.IsIdentity) return;
        var value = column.DefaultValue.Replace("'", "''");
        _connection.Execute($"ALTER TABLE \"{table}\" ALTER COLUMN \"{SugarMapping.ColumnName(property)}\" SET DEFAULT '{value}'");
    }

    /// <summary>Adds the entity's columns that an existing table lacks (types taken from a scratch table made the same way).</summary>
    private void AddMissingColumns(Type type, string table)
    {
        var present = _connection.Query<string>("SELECT column_name FROM information_schema.columns WHERE table_schema = current_schema() AND table_name = @name",
            new DataParameter("name", table)).ToHashSet();
        var missing = SugarMapping.Columns(type).Where(p => !present.Contains(SugarMapping.ColumnName(p))).ToList();
        if (missing.Count == 0) return;
        var scratch = table + "__columns";
        _connection.Execute($"DROP TABLE IF EXISTS \"{scratch}\"");
        CreateTable(type, scratch);
        foreach (var property in missing)
        {
            var name = SugarMapping.ColumnName(property);
            var sqlType = _connection.Execute<string>(
                "SELECT format_type(a.atttypid, a.atttypmod) FROM pg_attribute a WHERE a.attrelid = @table::regclass AND a.attname = @column",
                new DataParameter("table", scratch), new DataParameter("column", name));
            var column = property.GetCustomAttribute<SugarColumn>(true);
            var clr = property.PropertyType;
            var value = column.DefaultValue
                ?? (!clr.IsValueType || Nullable.GetUnderlyingType(clr) != null ? null
                    : clr == typeof(bool) ? "false" : clr == typeof(DateTime) ? "1753-01-01" : "0");
            var fallback = value != null ? $" DEFAULT '{value.Replace("'", "''")}'" : "";
            _connection.Execute($"ALTER TABLE \"{table}\" ADD COLUMN \"{name}\" {sqlType}{fallback}");
        }
        _connection.Execute($"DROP TABLE \"{scratch}\"");
    }
}
