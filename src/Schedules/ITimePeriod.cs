namespace Platform.Schedules
{
    using System;

    /// <summary>
    /// Defines a period of time.
    /// </summary>
    public interface ITimePeriod
    {
        /// <summary>
        /// Gets or sets the start of the period.
        /// </summary>
        DateTimeOffset StartDate { get; set; }

        /// <summary>
        /// Gets or sets the end of the period.
        /// </summary>
        DateTimeOffset UntilDate { get; set; }
    }
}
