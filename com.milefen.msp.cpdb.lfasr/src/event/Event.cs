using com.milefen.msp.cpdb.lfasr.model;

namespace com.milefen.msp.cpdb.lfasr.@event
{
    /// <summary>
    /// One job for EventHandler's workers: a slice to upload (LFASR_FILE_DATA_CONTENT) or the end of
    /// the file, which asks for the merge (LFASR_FILE_DATA_END, no slice).
    /// </summary>
    public class Event : java.lang.Object
    {
        private EventType type;
        private FileSlice fileSlice;
        private UploadParams @params;

        public Event(EventType type, FileSlice fileSlice, UploadParams @params)
        {
            this.type = type;
            this.fileSlice = fileSlice;
            this.@params = @params;
        }

        public virtual EventType getType()
        {
            return type;
        }

        public virtual FileSlice getFileSlice()
        {
            return fileSlice;
        }

        public virtual UploadParams getParams()
        {
            return @params;
        }
    }
}
