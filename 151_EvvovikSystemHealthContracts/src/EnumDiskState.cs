/*
 * Numbers disk states 1 through 12 from OK; the default 0 names none.
 */
namespace Evvovik.SystemHealth.Contracts {

    public enum EnumDiskState {
        OK = 1,
        Starting,
        Stopping,
        Service,
        Degraded,
        Error,
        PredFail,
        Stressed,
        NonRecover,
        NoContact,
        LostComm,
        Unknown
    }
}
