/*
 * Named constants shared across the program: kinds of background action, analytics event
 * categories and analytics event actions.
 */
namespace Common.Enums
{
    public enum BackgroundActionType
    {
        SEND,
        BEFORE_DELETE,
        CREATE_FROM_EXISTING
    }

    public enum EventCategory
    {
        TotalSchedulingActivities,
        LoginActivity,
        /// <summary>
        /// Error is pinned to 4 while the two entries above take 0 and 1, so the values 2 and 3
        /// match no named member.
        /// </summary>
        Error = 4
    }

    public enum EventAction
    {
        ScheduleMeetingInitiated,
        ScheduleMeetingCancelingInitiated,
        ScheduleMeetingSuccessfullyDiscarded,
        ScheduleMeetingSuccessfullyCompleted,
        ScheduleAppointmentFromExistingVO,
        ExistingMeetingUpdateInitiated,
        ExistingMeetingSuccessfullyUpdated,
        ExistingMeetingSuccessfullyCanceled,
        ResetParticipantCode,
        LoginStarted,
        LoginSucceeded,
        LoginError,
        LogoutStarted,
        LogoutSucceeded,
        LogoutError,
        GenericError,
        Feedback
    }
}
