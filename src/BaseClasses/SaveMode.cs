/*
 * Chooses between adding a new record and editing an existing one.
 */
namespace MIVAREL.BaseClasses
{
    public enum SaveMode
    {
        ADDNEW,
        EDIT
    }
}
