using System.Collections.Generic;

namespace DateCollection.Common
{
    public interface IDataCollector
    {
        bool isStarted { get; set; }


        /// <summary>
        /// 解析二进制数据
        /// </summary>
        /// <param name="contentBlock"></param>
        /// <param name="contentSize"></param>
        /// <param name="dataType"></param>
        /// <param name="dataElements"></param>
        void ParseBinaryData(byte[] contentBlock, int contentSize, DataType dataType,
            ref List<IDataElement> dataElements);

        /// <summary>
        /// 线程同步 批量插入数据
        /// 解析二进制 -> 准备批量数据 -> 批量插入数据
        /// </summary>
        /// <param name="data"></param>
        List<IDataElement> InsertDataSync(IEnumerable<IDataElement> data);

        /// <summary>
        /// Returns true on success; a bool carries no failure reason, unlike StartStatus.
        /// </summary>
        bool ExecuteECStartOperation();

        /// <summary>
        /// Stop counterpart of ExecuteECStartOperation; false means the stop failed.
        /// </summary>
        bool ExecuteECStopOperation();
    }
}
