// Stand-in for java.io (File, Closeable, IOException) as com.milefen.msp.cpdb.lfasr calls it, on System.IO.
namespace java.io
{
    public class File : java.lang.Object
    {
        private readonly string path;
        public File(string path) { this.path = path; }
        public string getName() { return System.IO.Path.GetFileName(path); }
        public string getAbsolutePath() { return System.IO.Path.GetFullPath(path); }
    }

    public interface Closeable { void close(); }

    public class IOException : java.lang.Exception { public IOException(string message) : base(message) { } }
}
