using System;
using System.Collections.Generic;
using System.Linq;

namespace HPAExternalAppLib.Database
{
    /// <summary>
    /// Database access interface
    /// </summary>
    public interface IDbFullAccess
    {
        /// <summary>
        /// Add collected events to Database
        /// </summary>
        /// <typeparam name="T">Event class</typeparam>
        /// <param name="instance">DB Access Instance</param>
        /// <param name="tableName">Database table name for hold event</param>
        /// <param name="eventData">Collection of events</param>
        /// <returns>True for success</returns>
        bool AddEvents<T>(IDbFullAccessShareInstance instance, string tableName, IEnumerable<T> eventData) where T : new();

        /// <summary>
        /// Update existing events
        /// </summary>
        /// <typeparam name="T">Events Class</typeparam>
        /// <param name="instance">DB Access Instance</param>
        /// <param name="tableName">Database table name for hold event</param>
        /// <param name="eventData">Collection of events</param>
        /// <returns>True for Success</returns>
        bool UpdateEvents<T>(IDbFullAccessShareInstance instance, string tableName, IEnumerable<T> eventData) where T : new();

        /// <summary>
        /// Delete Events
        /// </summary>
        /// <param name="instance">DB Access Instance</param>
        /// <param name="tableName">Database table name for hold event</param>
        /// <param name="eventIds">Collection event Id</param>
        /// <returns>True for Success</returns>
        bool DeleteEvents(IDbFullAccessShareInstance instance, string tableName, IEnumerable<string> eventIds);

        /// <summary>
        /// Get Events
        /// </summary>
        /// <typeparam name="T">Events Class</typeparam>
        /// <param name="instance">DB Access Instance</param>
        /// <param name="tableName">Database table name for hold event</param>
        /// <param name="startDate">Start date for Event search</param>
        /// <param name="endDate">End date for Event search</param>
        /// <returns>Client side queryable</returns>
        IQueryable<T> GetEvents<T>(IDbFullAccessShareInstance instance, string tableName, DateTime startDate, DateTime endDate) where T : new();

        /// <summary>
        /// Execute coditional query
        /// </summary>
        /// <typeparam name="T">Class For hold conditional query results</typeparam>
        /// <param name="instance">DB Access Instance</param>
        /// <param name="query">Conditional query string</param>
        /// <returns>Client side queryable</returns>
        IQueryable<T> ExecuteConditionalQuery<T>(IDbFullAccessShareInstance instance, string query) where T : new();

        /// <summary>
        /// Insert Or replace the event
        /// </summary>
        /// <typeparam name="T">Events Class</typeparam>
        /// <param name="instance">DB Access Instance</param>
        /// <param name="tableName">Database table name for hold event</param>
        /// <param name="eventData">Collection of events</param>
        /// <returns>True for Success</returns>
        bool InsertOrReplace<T>(IDbFullAccessShareInstance instance, string tableName, IEnumerable<T> eventData) where T : new();
    }
}
