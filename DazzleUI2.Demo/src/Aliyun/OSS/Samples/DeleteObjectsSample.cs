/*
 * Deletes one bucket object by sending a signed DELETE through OssRequest.
 */
namespace Aliyun.OSS.Samples
{
    public static class DeleteObjectsSample
    {
        public static void DeleteObject(string key)
        {
            PutObjectSample.OssRequest("DELETE", key, null, null);
        }
    }
}
