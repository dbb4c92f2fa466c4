/*
 * Carries a status flag, an error number, a failure text and a data string, with ok starting at 0.
 * Its field names match the keys of the JSON fallback reply in HttpUtil.
 */
using System.Runtime.CompilerServices;
using IKVM.Attributes;

namespace com.milefen.msp.cpdb.lfasr.model
{
	public class Message : java.lang.Object
	{
		private int ok;

		private int err_no;

		private string failed;

		private string data;

		public virtual int getOk()
		{
			return ok;
		}

		[LineNumberTable(new byte[] { 159, 145, 232, 69, 231, 59 })]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Message()
		{
			ok = 0;
		}

		public virtual void setOk(int ok)
		{
			this.ok = ok;
		}

		public virtual string getFailed()
		{
			return failed;
		}

		public virtual void setFailed(string failed)
		{
			this.failed = failed;
		}

		public virtual string getData()
		{
			return data;
		}

		public virtual void setData(string data)
		{
			this.data = data;
		}

		public virtual int getErr_no()
		{
			return err_no;
		}

		public virtual void setErr_no(int err_no)
		{
			this.err_no = err_no;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(59)]
		public override string toString()
		{
			// Shows only ok and failed. For example, ok -1 with no failure text gives s:[-1]
			// f:[null]. err_no and data are left out.
			return java.lang.String.format("s:[%s] f:[%s]", new object[2]
			{
				java.lang.Integer.valueOf(ok),
				failed
			});
		}
	}
}
