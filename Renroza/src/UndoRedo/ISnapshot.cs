/*
 * Restores state from a snapshot of type T, which must derive from GenericSnapshot<T>.
 */
using Renroza.ViewModels;

namespace Renroza.UndoRedo;

public interface ISnapshot<T> where T : GenericSnapshot<T>
{
    void Restore(T snapshot);
}
