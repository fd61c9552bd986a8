/*
 * Event data that carries one exception, set once in the constructor because the property has no
 * setter.
 */
namespace Platform
{
    using System;

    public class ExceptionEventArgs :
        System.EventArgs
    {
        public ExceptionEventArgs(Exception ex)
        {
            Exception = ex;
        }

        public Exception   Exception { get; }
    }
}
