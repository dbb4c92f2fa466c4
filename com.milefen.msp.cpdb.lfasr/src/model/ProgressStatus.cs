/*
 * Holds a numeric status, which is 0 until set, and a free-text description that stays null until
 * setDesc is called. Both are plain get/set pairs with no checks.
 */
using System.Runtime.CompilerServices;
using IKVM.Attributes;

namespace com.milefen.msp.cpdb.lfasr.model
{
	public class ProgressStatus : java.lang.Object
	{
		private int status;

		private string desc;

		[LineNumberTable(new byte[] { 159, 145, 200, 231, 60 })]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ProgressStatus()
		{
			status = 0;
		}

		public virtual int getStatus()
		{
			return status;
		}

		public virtual void setStatus(int status)
		{
			this.status = status;
		}

		public virtual string getDesc()
		{
			return desc;
		}

		public virtual void setDesc(string desc)
		{
			this.desc = desc;
		}
	}
}
