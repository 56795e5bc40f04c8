/*
 * Visitor that takes PCM data elements one at a time through VisitDataElement and has a separate
 * InsertData step.
 */
namespace DateCollection.Common
{
    public interface IBulkDataVisitor
    {
        void VisitDataElement(PcmDataElement pcmDataElement);

        void InsertData();
    }
}
