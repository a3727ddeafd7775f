/*
 * Ten operation kinds numbered 0 to 9 in declared order, so ObjectCreate is the default value.
 */
namespace Shared.Tracing
{
    /// <summary>
    /// Summary description for MemberOperation.
    /// </summary>
    public enum MemberOperation
    {
        ObjectCreate,
        ObjectDestroy,
        MethodEntry,
        MethodSubpoint,
        MethodExit,
        MethodAccess,
        MemberCreate,
        MemberDestroy,
        MemberGet,
        MemberSet
    }
}
