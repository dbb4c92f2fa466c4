using System.IO.Compression;

namespace dub.Util
{
    /// <summary>
    /// 解压 zip 文件。
    /// </summary>
    public class ZipHelper
    {
        /// <summary>把 zipFile 解压到 destDir（不存在时新建）</summary>
        public void UnZip(string zipFile, string destDir)
        {
            ZipFile.ExtractToDirectory(zipFile, destDir);
        }
    }
}
