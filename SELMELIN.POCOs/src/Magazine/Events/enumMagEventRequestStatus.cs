namespace SELMELIN.POCOs.Magazine.Events
{
    /// <summary>
    /// Status of a member's event request (mag_event_request.status). Submitted is the state
    /// UpdateEventReqstatus sets once an event has been made from the request.
    /// </summary>
    public enum enumMagEventRequestStatus
    {
        Submitted = 2
    }
}
