/*
 * EventViewerHelper implements this, logging to NLog and, on Windows, the event journal.
 */
namespace Brarovo.Front.Api.ObreVex.Common.Interfaces
{
    public interface IEventViewerHelper
    {
        void WriteError(string message);
    }
}
