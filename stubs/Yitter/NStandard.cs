// Stand-in for NStandard (not served here): the code names only NStandard.YitIdHelper
// (an alias in InRecordService.PurchaseLines.cs) and XDateTime.StartOfMonth.
namespace NStandard;

public static class YitIdHelper
{
    public static long NextId() => Yitter.IdGenerator.YitIdHelper.NextId();
}

public static class XDateTime
{
    public static DateTime StartOfMonth(DateTime date) => new(date.Year, date.Month, 1, 0, 0, 0, date.Kind);
}
