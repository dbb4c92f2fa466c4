// Uploads an audio file to the long-audio transcription service named in lfasr.properties (the
// stand-in, stubs/servers, unless changed), then polls the task's progress and prints its result.
// Usage: mono LfasrExample.exe <audio file>
using System;
using com.alibaba.fastjson;
using com.milefen.msp.cpdb.lfasr.client;
using com.milefen.msp.cpdb.lfasr.model;
using com.milefen.msp.cpdb.lfasr.worker;

class Program
{
    // The stand-in does not check signatures; a real service wants the app's own id and key.
    const string AppId = "example";
    const string SecretKey = "example";

    static int Main(string[] args)
    {
        string taskId = Guid.NewGuid().ToString("N");
        var file = new java.io.File(args[0]);
        Console.WriteLine("task " + taskId + ": uploading " + file.getAbsolutePath() + " to " + LfasrClientImp.SERV_UPLOAD_URL_VAL);
        new UploadThread(new UploadParams(AppId, SecretKey, taskId, file), 10 * 1024).run();

        var client = new LfasrClientImp(AppId, SecretKey);
        for (int i = 0; i < 120; i++)
        {
            Message progress = client.getProgress(taskId);
            if (progress.getOk() != 0)
            {
                Console.WriteLine("progress: failed: " + progress.getFailed());
                return 1;
            }
            var status = (ProgressStatus)JSON.parseObject(progress.getData(), ikvm.@internal.ClassLiteral<ProgressStatus>.Value);
            Console.WriteLine("progress: " + status.getStatus() + " " + status.getDesc());
            // The service's codes: 0 uploading, 2 recognising after the merge, 9 result ready, negative failed.
            if (status.getStatus() == 9 || status.getStatus() < 0)
            {
                break;
            }
            System.Threading.Thread.Sleep(500);
        }
        Message result = client.getResult(taskId);
        Console.WriteLine(result.getOk() == 0 ? "result: " + result.getData() : "result: failed: " + result.getFailed());
        return result.getOk() == 0 ? 0 : 1;
    }
}
