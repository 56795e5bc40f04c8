using System.Diagnostics;

namespace TouchpointProcessInfo.Interfaces
{
    /// <summary>
    /// Filters the process list and builds the item of each allowed process
    /// </summary>
    public interface IFilterProcessInfo<T>
    {
        /// <summary>
        /// Lets an implementation exclude a process before any item is built for it.
        /// </summary>
        bool IsAllowed(Process p);

        /// <summary>
        /// May return null; ResourceUsageProvider always does in its second pass.
        /// </summary>
        T GetItemInstance(Process p);
    }
}
