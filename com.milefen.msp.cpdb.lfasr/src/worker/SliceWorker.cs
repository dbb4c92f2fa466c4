using com.milefen.msp.cpdb.lfasr.@event;
using com.milefen.msp.cpdb.lfasr.@file;
using com.milefen.msp.cpdb.lfasr.model;

namespace com.milefen.msp.cpdb.lfasr.worker
{
    /// <summary>
    /// Cuts a file into slices and queues one upload event per slice on its EventHandler, whose
    /// workers start sending at once. Slice ids are the piece's index as ten digits, so they sort in
    /// file order. On resume, slices whose id is in the sent set are skipped.
    /// </summary>
    public class SliceWorker : java.lang.Object
    {
        private UploadParams @params;
        private bool is_resume;
        private java.util.HashMap sent;
        private EventHandler eventHandler;

        public SliceWorker(UploadParams @params, int file_piece_size, bool is_resume, java.util.HashMap sent)
        {
            this.@params = @params;
            this.is_resume = is_resume;
            this.sent = sent;
            this.eventHandler = new EventHandler(@params, file_piece_size, is_resume);
        }

        public virtual void sliceFile(ChannelFileReader reader)
        {
            byte[] body;
            for (int index = 0; (body = reader.read()) != null; index++)
            {
                string slice_id = index.ToString("D10");
                if (is_resume && sent.get(slice_id) != null)
                {
                    continue;
                }
                // Marked unsent before it is queued, so a worker can only mark it sent afterwards.
                eventHandler.modifySliceHM(slice_id, false);
                eventHandler.addEvent(new Event(EventType.LFASR_FILE_DATA_CONTENT, new FileSlice(slice_id, body), @params));
            }
        }

        public virtual EventHandler getEventHandler()
        {
            return eventHandler;
        }

        /// <summary>Queues the end of the file: the worker that takes it asks the service to merge.</summary>
        public virtual void setFileEnd()
        {
            eventHandler.addEvent(new Event(EventType.LFASR_FILE_DATA_END, null, @params));
        }
    }
}
