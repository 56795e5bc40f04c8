namespace HPAExternalAppLib.Database
{
    /// <summary>
    /// Readonly Db instance interface
    /// </summary>
    public interface IDbReadOnlyShareInstance
    {
        /// <summary>
        /// Name of the plugin
        /// </summary>
        string DbExecuterName { get; }

        /// <summary>
        /// Share an instance of  IDbReadonlyAccess interface to child classes
        /// </summary>
        /// <param name="instance">IDbReadonlyAccess</param>
        /// <returns></returns>
        bool ShareInstance(IDbReadonlyAccess instance);
    }
}
