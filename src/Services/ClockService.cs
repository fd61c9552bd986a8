/*
 * Reports the current UTC and local time by reading the system clock on each property access.
 */
namespace Platform.Services
{
    using System;

    public class ClockService :
        IClockService
    {
        /// <inheritdoc />
        public DateTime  UtcNow => DateTime.UtcNow;

        public DateTime  Now => DateTime.Now;
    }
}
