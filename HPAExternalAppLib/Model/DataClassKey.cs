/*
 * Class-only attribute that tags a data class with one string key, stored in the public field
 * value.
 */
using System;

namespace HPAExternalAppLib.Model
{
    [AttributeUsage(AttributeTargets.Class)]
    public class DataClassKey : Attribute
    {
        public string value;
        public DataClassKey(string value)
        {
            this.value = value;
        }
    }
}
