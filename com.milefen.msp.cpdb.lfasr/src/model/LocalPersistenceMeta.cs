/*
 * A mutable holder for one task's settings: app id, secret key, signa and ts strings, an integer
 * type and piece size, task id, file path and a string-to-string parameter map. It has no logic,
 * and each field is set and read only through its matching setter and getter. A fresh instance
 * leaves the strings and the map null and the integers 0.
 */
using IKVM.Attributes;

using java.util;

namespace com.milefen.msp.cpdb.lfasr.model
{
	public class LocalPersistenceMeta : java.lang.Object
	{
		private string app_id;

		private string secret_key;

		private string signa;

		private string ts;

		/// <summary>
		/// Stored as a plain int. Nothing here checks it against any enum's values.
		/// </summary>
		private int lfasr_type;

		private int file_piece_size;

		private string task_id;

		private string file;

		[Signature("Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/String;>;")]
		private HashMap @params;

		[LineNumberTable(5)]
		public LocalPersistenceMeta()
		{
		}

		public virtual void setAppId(string app_id)
		{
			this.app_id = app_id;
		}

		public virtual string getAppId()
		{
			return app_id;
		}

		public virtual void setSecretKey(string secret_key)
		{
			this.secret_key = secret_key;
		}

		public virtual string getSecretKey()
		{
			return secret_key;
		}

		public virtual void setSigna(string signa)
		{
			this.signa = signa;
		}

		public virtual string getSigna()
		{
			return signa;
		}

		public virtual void setTs(string ts)
		{
			this.ts = ts;
		}

		public virtual string getTs()
		{
			return ts;
		}

		public virtual void setLfasrType(int lfasr_type)
		{
			this.lfasr_type = lfasr_type;
		}

		public virtual int getLfasrType()
		{
			return lfasr_type;
		}

		public virtual void setFilePieceSize(int file_piece_size)
		{
			this.file_piece_size = file_piece_size;
		}

		public virtual int getFilePieceSize()
		{
			return file_piece_size;
		}

		public virtual void setTaskId(string task_id)
		{
			this.task_id = task_id;
		}

		public virtual string getTaskId()
		{
			return task_id;
		}

		public virtual void setFile(string file)
		{
			this.file = file;
		}

		public virtual string getFile()
		{
			return file;
		}

		[Signature("(Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/String;>;)V")]
		public virtual void setParams(HashMap @params)
		{
			this.@params = @params;
		}

		[Signature("()Ljava/util/HashMap<Ljava/lang/String;Ljava/lang/String;>;")]
		public virtual HashMap getParams()
		{
			return @params;
		}
	}
}
