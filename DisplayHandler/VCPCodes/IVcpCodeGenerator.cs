using IXVEVO.Displays.DisplayHandler.Enumerator;

namespace IXVEVO.Displays.DisplayHandler.VCPCodes
{
    /// <summary>
    /// Interface of the VCP code generators (legacy and non legacy monitors)
    /// </summary>
    public interface IVcpCodeGenerator
    {
        /// <summary>
        /// Get VcpCode
        /// </summary>
        void GetHexValueOfCommandID(CommandID vcpCommand, out bool isSubcodeArchitect, out FeatureType featureType, out byte vcpCommandByte, out byte subCodeByte, out VcpCodeType vcpCodeType);

        /// <summary>
        /// Get subcode value
        /// </summary>
        SubVcpFunction GetSubVcpFunctionOfByte(int subVcpCommandByte, CommandID commandID);
    }
}
