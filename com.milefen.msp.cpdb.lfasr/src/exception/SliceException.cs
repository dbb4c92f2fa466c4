/*
 * Declares an LfasrException subtype with no extra state, so callers can catch it apart from
 * sibling exceptions; constructors only forward to the base.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

using IKVM.Attributes;

namespace com.milefen.msp.cpdb.lfasr.exception
{
	
	[Serializable]
	public class SliceException:LfasrException
	{
		private const long serialVersionUID = 5032944132358207531L;
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]{159, 150, 105})]
		public SliceException(System.String error_string):base(error_string)
		{
		}
		
		/// <summary>
		/// Rebuilds the exception during .NET deserialization; kept out of the Java-visible API.
		/// </summary>
		[HideFromJava]
		protected SliceException(SerializationInfo info, StreamingContext context):base(info, context)
		{
		}
	}
}
