namespace HPAExternalAppLib.Database
{
    /// <summary>
    /// IDbFullAccess Instance Interface
    /// </summary>
    public interface IDbFullAccessShareInstance
    {
        /// <summary>
        /// Plugin Nmae
        /// </summary>
        string DbExecuterName { get; }

        /// <summary>
        /// Share an IDbFullAccess instance to its child classes
        /// </summary>
        /// <param name="instance">IDbFullAccess Instance</param>
        /// <returns></returns>
        bool ShareInstance(IDbFullAccess instance);
    }
}
