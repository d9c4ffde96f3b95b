/*
 * Carries one loading notification: an id, a LoadingEventType stage, and an optional message and
 * duration, set through four constructors that differ only in which of the last two they fill.
 */
namespace WELRINO.Base.Data
{
    public class LoadingEvent
    {
        public LoadingEvent(string id, LoadingEventType type)
        {
            Id = id;
            Type = type;
        }

        public LoadingEvent(string id, LoadingEventType type, string message)
        {
            Id = id;
            Type = type;
            Message = message;
        }

        public LoadingEvent(string id, LoadingEventType type, string message, long duration)
        {
            Id = id;
            Type = type;
            Message = message;
            Duration = duration;
        }

        public LoadingEvent(string id, LoadingEventType type, long duration)
        {
            Id = id;
            Type = type;
            Duration = duration;
        }

        public string Id
        {
            get;
            set;
        }

        public LoadingEventType Type
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// Constructors that take no duration leave it at 0, and those that take no message leave
        /// Message null; this class fixes no unit for the duration.
        /// </summary>
        public long Duration
        {
            get;
            set;
        }

        /// <summary>
        /// The explicit numbers fix each stage's integer value, from 0 for Start up to 3 for
        /// Failed.
        /// </summary>
        public enum LoadingEventType
        {
            Start = 0,
            Finish = 1,
            Success = 2,
            Failed = 3
        }
    }
}
