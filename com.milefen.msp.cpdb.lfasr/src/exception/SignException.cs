/*
 * Declares an LfasrException subtype that adds no fields; the message and serialization
 * constructors only forward to the base.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

using IKVM.Attributes;

namespace com.milefen.msp.cpdb.lfasr.exception
{
	
	[Serializable]
	public class SignException:LfasrException
	{
		private const long serialVersionUID = 5042944662055847567L;
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]{159, 150, 105})]
		public SignException(System.String error_string):base(error_string)
		{
		}
		
		/// <summary>
		/// Deserialization constructor that restores the base exception's state; not exposed to
		/// Java callers.
		/// </summary>
		[HideFromJava]
		protected SignException(SerializationInfo info, StreamingContext context):base(info, context)
		{
		}
	}
}
