/*
 * Declares an LfasrException subtype with no state of its own; both constructors just pass their
 * arguments to the base.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

using IKVM.Attributes;

namespace com.milefen.msp.cpdb.lfasr.exception
{
	
	[Serializable]
	public class ConfigException:LfasrException
	{
		private const long serialVersionUID = - 6685376947640833873L;
		[MethodImpl(MethodImplOptions.NoInlining)]
		[LineNumberTable(new byte[]{159, 150, 105})]
		public ConfigException(System.String error_string):base(error_string)
		{
		}
		
		/// <summary>
		/// Lets .NET serialization rebuild the exception from stored data; hidden from the
		/// Java-side view of the type.
		/// </summary>
		[HideFromJava]
		protected ConfigException(SerializationInfo info, StreamingContext context):base(info, context)
		{
		}
	}
}
