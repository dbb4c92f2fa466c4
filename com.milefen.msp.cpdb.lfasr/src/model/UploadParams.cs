/*
 * Stores the four constructor arguments as given, without checks, and returns each through a
 * virtual getter. No member changes them afterwards, so one instance describes one upload for as
 * long as it is shared.
 */
namespace com.milefen.msp.cpdb.lfasr.model
{
    /// <summary>One upload: the task, the file, and the app id and secret key that sign its requests.</summary>
    public class UploadParams : java.lang.Object
    {
        private string app_id;
        private string secret_key;
        private string task_id;
        private java.io.File file;

        public UploadParams(string app_id, string secret_key, string task_id, java.io.File file)
        {
            this.app_id = app_id;
            this.secret_key = secret_key;
            this.task_id = task_id;
            this.file = file;
        }

        public virtual string getAppId()
        {
            return app_id;
        }

        public virtual string getSecretKey()
        {
            return secret_key;
        }

        public virtual string getTaskId()
        {
            return task_id;
        }

        public virtual java.io.File getFile()
        {
            return file;
        }
    }
}
