namespace Platform.Schedules
{
    using System;

    /// <summary>
    /// Defines a period of time.
    /// </summary>
    public class TimePeriod :
        ITimePeriod
    {
        /// <inheritdoc />
        public DateTimeOffset StartDate { get; set; }

        /// <inheritdoc />
        public DateTimeOffset UntilDate { get; set; }

    }
}
