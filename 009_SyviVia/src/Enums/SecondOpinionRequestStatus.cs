namespace SyviVia.Enums
{
    public enum SecondOpinionRequestStatus
    {
        Canceled, 
        Pending,
        Listed, 
        Assigned, 
        Treated, 
        Refused,
        Stale,
        FromExternalSource,
        NoStatus = 99  //this is needed for the initial second opinion status
    }
}
