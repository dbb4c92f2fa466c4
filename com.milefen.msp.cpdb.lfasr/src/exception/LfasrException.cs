/*
 * A checked exception carrying only a message; EventHandler's workers catch it when writing a
 * slice id to the task's ".dat" file fails.
 */
using System;
using System.Runtime.Serialization;
using IKVM.Attributes;
namespace com.milefen.msp.cpdb.lfasr.exception
{
    [Serializable]
    public class LfasrException : java.lang.Exception
    {
        private const long serialVersionUID = -7752193260703835881L;

        [LineNumberTable(new byte[]
        {
            159,
            150,
            105
        })]
        public LfasrException(string error_string) : base(error_string)
        {
        }

        [HideFromJava]
        protected LfasrException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
