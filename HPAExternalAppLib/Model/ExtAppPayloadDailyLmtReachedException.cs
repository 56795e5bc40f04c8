/*
 * Exception signalling that a payload daily limit was reached. Each constructor hands its
 * arguments unchanged to Exception and adds no state, so catch blocks can tell it apart only by
 * its type.
 */
using System;

namespace HPAExternalAppLib.Model
{
    public class ExtAppPayloadDailyLmtReachedException : Exception
    {
        public ExtAppPayloadDailyLmtReachedException()
        {
        }

        public ExtAppPayloadDailyLmtReachedException(string message)
            : base(message)
        {
        }

        public ExtAppPayloadDailyLmtReachedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor; being protected, only subclasses and deserialization reach
        /// it.
        /// </summary>
        protected ExtAppPayloadDailyLmtReachedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
