/*
 * Start results: a negative value means a firmware upgrade is needed, which is kept apart from a
 * plain failure.
 */
namespace DateCollection.Common
{
    public enum StartStatus
    {
        NeedUpgradeFirmware = -1, //需要升级 固件
        Fail = 0,
        Success = 1,
    }
}
