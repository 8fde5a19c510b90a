// Stand-in for the SqlSugar ORM (not served here): the mapping attributes and enums the entities use.
// Only the members the code calls; the mapping itself is read by SugarMapping.
namespace SqlSugar;

[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class SugarTable : Attribute
{
    public SugarTable(string tableName, string tableDescription = null)
    {
        TableName = tableName;
        TableDescription = tableDescription;
    }

    public string TableName { get; set; }
    public string TableDescription { get; set; }
}

[AttributeUsage(AttributeTargets.Property, Inherited = true)]
public class SugarColumn : Attribute
{
    public string ColumnName { get; set; }
    public string ColumnDescription { get; set; }
    public string DefaultValue { get; set; }
    public int Length { get; set; }
    public int DecimalDigits { get; set; }
    public bool IsPrimaryKey { get; set; }
    public bool IsIdentity { get; set; }
    public bool IsIgnore { get; set; }
    public bool IsOnlyIgnoreUpdate { get; set; }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public class SugarIndexAttribute : Attribute
{
    public string IndexName { get; }
    public Dictionary<string, OrderByType> IndexFields { get; } = new();
    public bool IsUnique { get; }

    public SugarIndexAttribute(string indexName, string fieldName, OrderByType sortType, bool isUnique = false)
    {
        IndexName = indexName;
        IndexFields[fieldName] = sortType;
        IsUnique = isUnique;
    }

    public SugarIndexAttribute(string indexName, string fieldName1, OrderByType sortType1, string fieldName2, OrderByType sortType2, bool isUnique = false)
        : this(indexName, fieldName1, sortType1, isUnique) => IndexFields[fieldName2] = sortType2;

    public SugarIndexAttribute(string indexName, string fieldName1, OrderByType sortType1, string fieldName2, OrderByType sortType2,
        string fieldName3, OrderByType sortType3, bool isUnique = false)
        : this(indexName, fieldName1, sortType1, fieldName2, sortType2, isUnique) => IndexFields[fieldName3] = sortType3;

    public SugarIndexAttribute(string indexName, string fieldName1, OrderByType sortType1, string fieldName2, OrderByType sortType2,
        string fieldName3, OrderByType sortType3, string fieldName4, OrderByType sortType4, bool isUnique = false)
        : this(indexName, fieldName1, sortType1, fieldName2, sortType2, fieldName3, sortType3, isUnique) => IndexFields[fieldName4] = sortType4;
}

[AttributeUsage(AttributeTargets.Property, Inherited = true)]
public class Navigate : Attribute
{
    public NavigateType NavigateType { get; }
    public string Name { get; }
    public string Name2 { get; }
    public string WhereSql { get; }

    public Navigate(NavigateType navigateType, string name)
    {
        NavigateType = navigateType;
        Name = name;
    }

    public Navigate(NavigateType navigateType, string name, string name2, string whereSql = null) : this(navigateType, name)
    {
        Name2 = name2;
        WhereSql = whereSql;
    }
}

public enum NavigateType { OneToOne = 1, OneToMany = 2, ManyToOne = 3, ManyToMany = 4 }

public enum OrderByType { Asc = 0, Desc = 1 }

public enum JoinType { Inner = 0, Left = 1, Right = 2 }

public enum DateType { Year, Month, Day, Hour, Minute, Second, Millisecond, Weekday, Quarter }
