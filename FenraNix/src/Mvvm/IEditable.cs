/*
 * Edit session contract: BeginEdit starts it, EndEdit ends it, optionally reverting changes.
 */
namespace FenraNix.Mvvm
{
    public interface IEditable
    {
        void EndEdit(bool revertChanges);
        void BeginEdit();
    }
}
