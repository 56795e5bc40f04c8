/*
 * Data elements take part in double dispatch by handing themselves to an IBulkDataVisitor through
 * Accept.
 */
using Newtonsoft.Json;

namespace DateCollection.Common
{
    public interface IDataElement
    {
        void Accept(IBulkDataVisitor visitor);
    }
}
