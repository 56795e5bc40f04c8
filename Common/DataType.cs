namespace DateCollection.Common
{
    public enum DataType
    {
        /// <summary>
        /// 未知数据类型
        /// </summary>
        DATA_UNKNOWN = 0,
        /// <summary>
        /// PCM 传感器数据
        /// </summary>
        PCM_SENSOR,
        /// <summary>
        /// PCM 充电数据
        /// </summary>
        PCM_CHARGER,
        /// <summary>
        /// Implicit values continue: PCM_SENSOR 1, PCM_CHARGER 2, then these 3 and 4.
        /// </summary>
        DT_PCM_SENSOR,
        DT_PCM_CHARGER,

        /// <summary>
        /// 最大数据类型数
        /// </summary>
        MAX_DATA_TYPE_NUM = 0x000000FF,
    }
}
