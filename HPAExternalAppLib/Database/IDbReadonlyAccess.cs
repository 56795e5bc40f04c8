using System;
using System.Linq;

namespace HPAExternalAppLib.Database
{
    /// <summary>
    /// Database Readonly access interface
    /// </summary>
    public interface IDbReadonlyAccess
    {
        /// <summary>
        /// Get Events
        /// </summary>
        /// <typeparam name="T">Event class</typeparam>
        /// <param name="instance">IDbReadonlyAccess</param>
        /// <param name="tableName">Table from which events are to be read</param>
        /// <param name="startDate">Start date for event rage</param>
        /// <param name="endDate">End date for event range</param>
        /// <returns>IQueryable eith read events</returns>
        IQueryable<T> GetEvents<T>(IDbReadOnlyShareInstance instance, string tableName, DateTime startDate, DateTime endDate) where T : new();

    }
}
