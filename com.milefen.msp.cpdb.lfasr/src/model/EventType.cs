/*
 * Defines a fixed two-member enum for file-data events, each carrying a display name and an
 * integer value. The static constructor builds both constants once, and the property getters hand
 * them out.
 */
using System;

using IKVM.Attributes;

namespace com.milefen.msp.cpdb.lfasr.model
{
	[Serializable]
	[Signature("Ljava/lang/Enum<Lcom/milefen/msp/cpdb/lfasr/model/EventType;>;")]
	[Modifiers(IKVM.Attributes.Modifiers.Public | IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Super | IKVM.Attributes.Modifiers.Enum)]
	public sealed class EventType : java.lang.Enum
	{
		/// <summary>
		/// A plain enum mirror of the two constant names in the same order, so its numeric values
		/// match the ordinals 0 and 1.
		/// </summary>
		[Serializable]
		[HideFromJava]
		public enum __Enum
		{
			LFASR_FILE_DATA_CONTENT,
			LFASR_FILE_DATA_END
		}

		[Modifiers(IKVM.Attributes.Modifiers.Public | IKVM.Attributes.Modifiers.Static | IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Enum)]
		internal static EventType fileDataContent;

		[Modifiers(IKVM.Attributes.Modifiers.Public | IKVM.Attributes.Modifiers.Static | IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Enum)]
		internal static EventType fileDataEnd;

		/// <summary>
		/// Display text returned by getName. It is separate from the constant name that valueOf
		/// matches.
		/// </summary>
		private string name;

		/// <summary>
		/// Numeric code for the event. It equals the ordinal for both constants here, but nothing
		/// enforces that.
		/// </summary>
		private int value;

		[Modifiers(IKVM.Attributes.Modifiers.Private | IKVM.Attributes.Modifiers.Static | IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Synthetic)]
		private static EventType[] allValues;

		public int getValue()
		{
			return value;
		}

		[LineNumberTable(new byte[] { 159, 149, 106, 103, 104 })]
		private EventType(string enumName, int ordinal, string name, int value)
			: base(enumName, ordinal)
		{
			this.name = name;
			this.value = value;
			GC.KeepAlive(this);
		}

		[LineNumberTable(new byte[] { 159, 147, 31, 13 })]
		static EventType()
		{
			fileDataContent = new EventType("LFASR_FILE_DATA_CONTENT", 0, "\u6587\u4ef6\u6570\u636e\u5185\u5bb9", 0);
			fileDataEnd = new EventType("LFASR_FILE_DATA_END", 1, "\u6587\u4ef6\u7ed3\u675f\u6807\u5fd7", 1);
			// This order defines what values() returns: content first, end second.
			allValues = new EventType[2] { fileDataContent, fileDataEnd };
		}

		public string getName()
		{
			return name;
		}

		[LineNumberTable(1)]
		public static EventType[] values()
		{
			// Returns a copy so callers cannot reorder or overwrite the shared array.
			return (EventType[])allValues.Clone();
		}

		[LineNumberTable(1)]
		public static EventType valueOf(string str)
		{
			// Matches the constant name exactly, e.g. LFASR_FILE_DATA_END, not the display text.
			// An unknown name throws IllegalArgumentException.
			return (EventType)java.lang.Enum.valueOf(ikvm.@internal.ClassLiteral<EventType>.Value, str);
		}

		[Modifiers(IKVM.Attributes.Modifiers.Public | IKVM.Attributes.Modifiers.Static | IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Enum)]
		public static EventType LFASR_FILE_DATA_CONTENT
		{
			[HideFromJava]
			get
			{
				return fileDataContent;
			}
		}

		[Modifiers(IKVM.Attributes.Modifiers.Public | IKVM.Attributes.Modifiers.Static | IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Enum)]
		public static EventType LFASR_FILE_DATA_END
		{
			[HideFromJava]
			get
			{
				return fileDataEnd;
			}
		}
	}
}
