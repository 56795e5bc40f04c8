/*
 * A mutable pair of unsigned integers, offset and value, with plain get/set properties and no
 * validation.
 */
namespace DateCollection.Common
{
    public class ECPM1Config
    {
        private uint configOffset;
        private uint configValue;

        public uint offset
        {
            get { return this.configOffset; }
            set { this.configOffset = value; }
        }

        public uint value
        {
            get { return this.configValue; }
            set { this.configValue = value; }
        }
    }
}
