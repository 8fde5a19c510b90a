/*
 * Members carry no explicit values, so they number 0 to 4 in declaration order; reordering changes
 * them.
 */
namespace RenneVik.Enums;

/// <summary>
/// 旧版错误码（ApplyListService.Renew.cs）
/// </summary>
public enum Code
{
    C0014_Unable_to_obtain_user_information,
    C0015_Not_Null,
    C0016_Application_Not_Assigned,
    C0123_No_Valid_Options,
    CS0005_Invalid_Application_for_Collection,
}
