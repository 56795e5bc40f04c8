/*
 * Exception for invalid JSON data. Each constructor passes its arguments straight to Exception and
 * adds no fields, so handlers match on the type alone.
 */
using System;

namespace HPAExternalAppLib.Model
{
    public class ExtAppsInvalidJsonDataException : Exception
    {
        public ExtAppsInvalidJsonDataException()
        {
        }

        public ExtAppsInvalidJsonDataException(string message)
            : base(message)
        {
        }

        public ExtAppsInvalidJsonDataException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor; being protected, only subclasses and deserialization reach
        /// it.
        /// </summary>
        protected ExtAppsInvalidJsonDataException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
