/*
 * Defines a two-member enum of recognition types, each with a display name, an integer value and
 * the set of file extensions it accepts. The constructor turns a comma-separated extension list
 * into a lookup map, and isSupportedAudios checks a file's extension against that map.
 */
using System;

using IKVM.Attributes;
using IKVM.Runtime;

using java.util;

namespace com.milefen.msp.cpdb.lfasr.model
{
	[Serializable]
	[Signature("Ljava/lang/Enum<Lcom/milefen/msp/cpdb/lfasr/model/LfasrType;>;")]
	[Modifiers(IKVM.Attributes.Modifiers.Public | IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Super | IKVM.Attributes.Modifiers.Enum)]
	public sealed class LfasrType : java.lang.Enum
	{
		[Serializable]
		[HideFromJava]
		public enum __Enum
		{
			LFASR_STANDARD_RECORDED_AUDIO,
			LFASR_TELEPHONY_RECORDED_AUDIO
		}

		[Modifiers(IKVM.Attributes.Modifiers.Public | IKVM.Attributes.Modifiers.Static | IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Enum)]
		internal static LfasrType standardRecordedAudio;

		[Modifiers(IKVM.Attributes.Modifiers.Public | IKVM.Attributes.Modifiers.Static | IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Enum)]
		internal static LfasrType telephonyRecordedAudio;

		private string name;

		/// <summary>
		/// This value is not the ordinal: standard is 0 but telephony is 2, so ordinal() cannot
		/// stand in for getValue().
		/// </summary>
		private int value;

		[Signature("Ljava/util/Map<Ljava/lang/String;Ljava/lang/Boolean;>;")]
		private Map supportedAudiosMap;

		[Modifiers(IKVM.Attributes.Modifiers.Private | IKVM.Attributes.Modifiers.Static | IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Synthetic)]
		private static LfasrType[] allValues;

		private LfasrType(string enumName, int ordinal, string name, string supportedAudios, int value)
			: base(enumName, ordinal)
		{
			supportedAudiosMap = new HashMap();
			this.name = name;
			this.value = value;
			// The list is split on commas with no trimming, so a list with spaces after the commas
			// would store keys that never match a lookup.
			string[] extensions = java.lang.String.instancehelper_split(supportedAudios, ",");
			for (int i = 0; i < extensions.Length; i++)
			{
				supportedAudiosMap.put(extensions[i], java.lang.Boolean.valueOf(true));
			}
			GC.KeepAlive(this);
		}

		[LineNumberTable(new byte[] { 159, 151, 112, 38, 101, 251, 61 })]
		static LfasrType()
		{
			standardRecordedAudio = new LfasrType("LFASR_STANDARD_RECORDED_AUDIO", 0, "\u6807\u51c6\u7248-\u5df2\u5f55\u5236\u97f3\u9891", "wav,flac,opus,mp3,m4a", 0);
			// Telephony accepts a narrower list than standard: opus and m4a are absent.
			telephonyRecordedAudio = new LfasrType("LFASR_TELEPHONY_RECORDED_AUDIO", 1, "\u7535\u8bdd\u4e13\u7528\u7248-\u5df2\u5f55\u5236\u97f3\u9891", "wav,flac,mp3", 2);
			allValues = new LfasrType[2] { standardRecordedAudio, telephonyRecordedAudio };
		}

		public string getName()
		{
			return name;
		}

		public int getValue()
		{
			return value;
		}

		[LineNumberTable(new byte[]
		{
			159, 177, 135, 108, 106, 119, 127, 13, 98, 135
		})]
		public bool isSupportedAudios(java.io.File file)
		{
			// A null file throws here, outside the try, so the error reaches the caller instead of
			// returning false.
			string name = file.getName();
			try
			{
				int dot = java.lang.String.instancehelper_lastIndexOf(name, ".");
				// With no dot, lastIndexOf gives -1 and the whole name becomes the extension. For
				// example, a.MP3 yields MP3, which is lowercased to mp3 and is true for both
				// types, while README yields readme and is false.
				string extension = java.lang.String.instancehelper_substring(name, dot + 1);
				java.lang.Boolean supported = (java.lang.Boolean)supportedAudiosMap.get(java.lang.String.instancehelper_toLowerCase(extension));
				// A missing key gives null, so unknown extensions return false, including the
				// empty one from a name ending in a dot.
				return supported != null && supported.booleanValue();
			}
			catch (System.Exception exception)
			{
				java.lang.Exception ex = ByteCodeHelper.MapException<java.lang.Exception>(exception, ByteCodeHelper.MapFlags.None);
				if (ex == null)
				{
					throw;
				}
				// Other Java exceptions are printed, and the method then returns false.
				ex.printStackTrace();
			}
			return false;
		}

		[LineNumberTable(1)]
		public static LfasrType[] values()
		{
			return (LfasrType[])allValues.Clone();
		}

		[LineNumberTable(1)]
		public static LfasrType valueOf(string str)
		{
			return (LfasrType)java.lang.Enum.valueOf(ikvm.@internal.ClassLiteral<LfasrType>.Value, str);
		}

		[Modifiers(IKVM.Attributes.Modifiers.Public | IKVM.Attributes.Modifiers.Static | IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Enum)]
		public static LfasrType LFASR_STANDARD_RECORDED_AUDIO
		{
			[HideFromJava]
			get
			{
				return standardRecordedAudio;
			}
		}

		[Modifiers(IKVM.Attributes.Modifiers.Public | IKVM.Attributes.Modifiers.Static | IKVM.Attributes.Modifiers.Final | IKVM.Attributes.Modifiers.Enum)]
		public static LfasrType LFASR_TELEPHONY_RECORDED_AUDIO
		{
			[HideFromJava]
			get
			{
				return telephonyRecordedAudio;
			}
		}
	}
}
