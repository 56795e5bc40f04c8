using System;
using System.Management;
using System.Text;
using DateCollection.Common;

namespace DataCollectionManager
{
    /// <summary>
    /// root\wmi の BIOS インターフェースのメソッドを呼び出す
    /// </summary>
    public class WmiInterface
    {
        /// <summary>
        /// コマンドを実行し、成功した場合は出力データを返す
        /// </summary>
        public bool ExecuteWmiMethod(uint command, uint commandType, uint size, SizeOut sizeOut, byte[] inData, out byte[] outData)
        {
            // OutData stays null on every failure path. Only a true return sets it.
            outData = null;
            try
            {
                var scope = new ManagementScope(Strings.WmiNamespace());
                using var searcher = new ManagementObjectSearcher(scope, new ObjectQuery(Strings.BiosInterfaceQuery()));
                using var results = searcher.Get();
                // Only the first instance is used, since the loop returns on its first pass.
                // Reaching the code after the loop means the query found none.
                foreach (ManagementObject biosInterface in results)
                {
                    var methodName = Strings.BiosMethodPrefix() + ((uint)sizeOut).ToString();
                    using var dataInClass = new ManagementClass(Strings.BiosDataInClass());
                    using var dataIn = dataInClass.CreateInstance();
                    dataIn[Strings.BiosSignPropertyName()] = Encoding.ASCII.GetBytes(Strings.BiosSign());
                    dataIn[Strings.BiosCommandPropertyName()] = command;
                    dataIn[Strings.BiosCommandTypePropertyName()] = commandType;
                    dataIn[Strings.BiosSizePropertyName()] = size;
                    dataIn[Strings.BiosDataInPropertyName()] = inData;
                    using var inParams = biosInterface.GetMethodParameters(methodName);
                    inParams[Strings.BiosInParameterName()] = dataIn;
                    using var result = biosInterface.InvokeMethod(methodName, inParams, null);
                    // If OutData is missing, the cast or indexer throws and the catch below turns
                    // that into a false return.
                    using var dataOut = (ManagementBaseObject)result[Strings.BiosOutParameterName()];
                    var returnCode = Convert.ToUInt32(dataOut[Strings.BiosReturnCodePropertyName()]);
                    if (returnCode != 0)
                    {
                        Logger.Instance.WriteLog(ErrorLevel.Error, Strings.WmiMethodFailedLogPrefix() + returnCode.ToString());
                        return false;
                    }
                    // 出力サイズ 0 のメソッドはデータを返さない
                    outData = sizeOut == SizeOut.SIZE_0 ? new byte[0] : (byte[])dataOut[Strings.BiosDataOutPropertyName()];
                    return true;
                }
                Logger.Instance.WriteLog(ErrorLevel.Error, Strings.BiosInterfaceNotFoundLog());
            }
            catch (Exception e)
            {
                // Any WMI or conversion exception is logged by its message only and becomes a
                // false return.
                Logger.Instance.WriteLog(ErrorLevel.Error, Strings.WmiMethodErrorLogPrefix() + e.Message);
            }
            return false;
        }
    }
}
