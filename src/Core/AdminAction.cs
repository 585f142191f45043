/*
 * Kinds of action passed to the module's DoAdminAction, such as Edit.
 */
namespace melleVan.Core
{
    public enum AdminAction
    {
        Edit,
        Lock,
        LockInst,
        Unlock,
        UnlockInst,
        Delete,
        NewInst
    }
}
