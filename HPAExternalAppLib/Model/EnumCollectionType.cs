/*
 * Collection schedule stored in IInputMetaData.CollectionType; an unset value defaults to NONE.
 */
namespace HPAExternalAppLib.Model
{
    public enum EnumCollectionType { NONE, DAILY, HOURLY, ON_DEMAND };
}
