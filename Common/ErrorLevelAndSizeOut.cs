namespace DateCollection.Common
{
    /// <summary>
    /// 错误级别
    /// </summary>
    public enum ErrorLevel
    {
        /// <summary>
        /// Severity rises with value, Debug 0 to FatalError 4, so ordering comparisons work.
        /// </summary>
        Debug = 0,
        Info,
        Warning,
        Error,
        FatalError
    }


    /// <summary>
    /// 传感器值
    /// </summary>
    public enum SizeOut : uint
    {
        SIZE_0 = 0,
        SIZE_4 = 4,
        /// <summary>
        /// 查询命令，出集采集器信息固定是128字节
        /// </summary>
        SIZE_128 = 128,
        /// <summary>
        /// 查看电池信号强度
        /// </summary>
        SIZE_1024 = 1024,
        SIZE_4096 = 4096
    }
}
