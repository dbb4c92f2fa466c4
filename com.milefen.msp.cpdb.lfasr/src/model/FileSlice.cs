/*
 * Pairs a slice identifier with its raw bytes. The constructor and setters keep the array
 * reference given, so later changes by the caller show through getBody.
 */
using IKVM.Attributes;

namespace com.milefen.msp.cpdb.lfasr.model
{
	public class FileSlice : java.lang.Object
	{
		private string slice_id;

		private byte[] body;

		public virtual string getSliceID()
		{
			return slice_id;
		}

		[LineNumberTable(new byte[] { 159, 153, 104, 135, 103 })]
		public FileSlice(string slice_id, byte[] body)
		{
			this.slice_id = slice_id;
			this.body = body;
		}

		public virtual void setSliceID(string slice_id)
		{
			this.slice_id = slice_id;
		}

		public virtual void setBody(byte[] body)
		{
			this.body = body;
		}

		public virtual byte[] getBody()
		{
			return body;
		}
	}
}
