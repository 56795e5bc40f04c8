/*
 * Output channel stored in IOutputMetaData.DataOutputChannel; an unset value defaults to None.
 */
namespace HPAExternalAppLib.Model
{
    public enum EnumDataOutputChannel { None, Kinesis, Error, IoT, TELEMETRY_EXTERNAL_SERVICE };
}
