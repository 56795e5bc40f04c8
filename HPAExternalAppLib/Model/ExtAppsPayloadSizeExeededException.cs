/*
 * Exception for a payload that exceeds its allowed size. Each constructor forwards its arguments
 * to Exception unchanged and adds no state, so only the type distinguishes it.
 */
using System;

namespace HPAExternalAppLib.Model
{
    public class ExtAppsPayloadSizeExeededException : Exception
    {
        public ExtAppsPayloadSizeExeededException()
        {
        }

        public ExtAppsPayloadSizeExeededException(string message)
            : base(message)
        {
        }

        public ExtAppsPayloadSizeExeededException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor; being protected, only subclasses and deserialization reach
        /// it.
        /// </summary>
        protected ExtAppsPayloadSizeExeededException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
