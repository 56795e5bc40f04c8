/*
 * Output data shape stored in IOutputMetaData.OutputDataKind; an unset value defaults to None.
 */
namespace HPAExternalAppLib.Model
{
    public enum EnumOutputDataKind { None, ARRAY, OBJECT, MIX, TELEMETRY_DATA };
}
