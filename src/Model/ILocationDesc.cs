namespace RenneVik.Warehouse;

/// <summary>
/// 带存放位置描述（LocationDesc 列的 JSON）的数据项
/// </summary>
public interface ILocationDesc
{
    /// <summary>数据项 id（位置映射的键）</summary>
    long LocationId { get; }

    /// <summary>存放位置描述：LocationItem 的 JSON</summary>
    string? LocationDesc { get; }
}

/// <summary>
/// 带存放位置描述、并接收位置展示值的数据项
/// </summary>
/// <typeparam name="TResult">位置展示值的类型</typeparam>
public interface ILocationDesc<TResult> : ILocationDesc
{
    /// <summary>位置展示值（由库位完整路径生成）</summary>
    TResult LocationValue { get; set; }
}
