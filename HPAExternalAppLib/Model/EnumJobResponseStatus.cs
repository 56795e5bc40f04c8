/*
 * Job response states; an unset value defaults to INPROGRESS, the zero member.
 */
namespace HPAExternalAppLib.Model
{
    public enum EnumJobResponseStatus
    { INPROGRESS, FAILED, TIMED_OUT, FINISHED, EXPIRED, DISPATCHED}
}
