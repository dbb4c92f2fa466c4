using com.milefen.msp.cpdb.lfasr.client;
using com.milefen.msp.cpdb.lfasr.@event;
using com.milefen.msp.cpdb.lfasr.http;
using com.milefen.msp.cpdb.lfasr.model;

namespace com.milefen.msp.cpdb.lfasr.worker
{
    /// <summary>Sends one event to the service and returns its reply text (a Message as JSON).</summary>
    public class HttpWorker : java.lang.Object
    {
        /// <summary>Uploads the event's slice, named by slice_id, to the service's upload address.</summary>
        public virtual string handle(Event @event)
        {
            UploadParams p = @event.getParams();
            java.util.HashMap param = LfasrClientImp.getSignedParams(p.getAppId(), p.getSecretKey(), p.getTaskId());
            param.put("slice_id", @event.getFileSlice().getSliceID());
            return HttpUtil.postMulti(LfasrClientImp.SERV_UPLOAD_URL_VAL, param, @event.getFileSlice().getBody());
        }

        /// <summary>Asks the service to merge the task's slices.</summary>
        public virtual string meger(Event @event)
        {
            UploadParams p = @event.getParams();
            return HttpUtil.post(LfasrClientImp.SERV_MERGE_URL_VAL, LfasrClientImp.getSignedParams(p.getAppId(), p.getSecretKey(), p.getTaskId()));
        }
    }
}
