namespace Platform.Services
{
    using System;

    /// <summary>
    /// Exposes both clocks; Now depends on the host's local time zone.
    /// </summary>
    public interface IClockService
    {
        /// <summary>
        /// Gets the current date and time in UTC.
        /// </summary>
        DateTime UtcNow { get; }

        /// <summary>
        /// Gets the current local date and time.
        /// </summary>
        DateTime Now { get; }
    }
}
