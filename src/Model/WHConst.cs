namespace RenneVik.Warehouse;

/// <summary>仓库模块常量（申领）</summary>
public static class WHConst
{
    /// <summary>申领图片（ApplyList.ApplyPics）之间的分隔符</summary>
    public const char ApplyPicSplit = ',';
}
