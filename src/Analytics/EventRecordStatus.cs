/*
 * Outcomes of recording an analytics event, from failure to exceeded limits.
 */
namespace Analytics {
public enum EventRecordStatus {
    Failed,
    Recorded,
    UniqueCountExceeded,
    ParamsCountExceeded,
    LogCountExceeded,
    LoggingDelayed,
}
}
