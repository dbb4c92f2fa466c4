using System.IO;
using System.Runtime.CompilerServices;
using com.milefen.msp.cpdb.lfasr.exception;

namespace com.milefen.msp.cpdb.lfasr.@file
{
    /// <summary>The resume file of a task: one accepted slice id a line.</summary>
    public class LocalPersistenceFile : java.lang.Object
    {
        /// <summary>
        /// Appends line to the file at path, making its folder if needed. Synchronized: every worker
        /// of a task appends to the same file.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void writeNIO(string path, string line)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.AppendAllText(path, line + "\n");
            }
            catch (System.Exception e) when (e is IOException || e is System.UnauthorizedAccessException)
            {
                throw new LfasrException("write " + path + " error: " + e.Message);
            }
        }

        /// <summary>Deletes the file; false if it could not be deleted, as java.io.File.delete.</summary>
        public static bool deleteFile(java.io.File file)
        {
            try
            {
                File.Delete(file.getAbsolutePath());
                return true;
            }
            catch (System.Exception e) when (e is IOException || e is System.UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
