// Stand-in for java.lang as IKVM maps it (Object, String helpers, Boolean, Integer, StringBuilder,
// Enum, Class, Thread, Runnable, Iterable, Throwable and exceptions): members com.milefen.msp.cpdb.lfasr calls, on the BCL.
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace java.lang
{
    public class Object
    {
        public virtual string toString() { return base.ToString(); }
        public override string ToString() { return toString(); }

        public static string instancehelper_toString(object o) { return o is Object j ? j.toString() : o.ToString(); }
        public static bool instancehelper_equals(object o, object other) { return o.Equals(other); }
        public static int instancehelper_hashCode(object o) { return o.GetHashCode(); }
    }

    public static class String
    {
        public static bool instancehelper_equalsIgnoreCase(string s, string other)
        {
            return string.Equals(s, other, StringComparison.OrdinalIgnoreCase);
        }

        // %s only, the one conversion com.milefen.msp.cpdb.lfasr's formats use.
        public static string format(string format, object[] args)
        {
            int i = 0;
            return Regex.Replace(format, "%[s%]", m => m.Value == "%%" ? "%" : valueOf(args[i++]));
        }

        public static string valueOf(object o) { return o == null ? "null" : Object.instancehelper_toString(o); }

        // Java drops trailing empty strings.
        public static string[] instancehelper_split(string s, string regex)
        {
            var parts = Regex.Split(s, regex).ToList();
            while (parts.Count > 1 && parts[parts.Count - 1].Length == 0) parts.RemoveAt(parts.Count - 1);
            return parts.ToArray();
        }

        public static int instancehelper_lastIndexOf(string s, string str) { return s.LastIndexOf(str, StringComparison.Ordinal); }
        public static string instancehelper_substring(string s, int begin) { return s.Substring(begin); }
        public static string instancehelper_toLowerCase(string s) { return s.ToLowerInvariant(); }
    }

    public sealed class Boolean : Object
    {
        private readonly bool value;
        private Boolean(bool value) { this.value = value; }
        /// <summary>
        /// Each call makes a new object and equals is not overridden, so two true values are not
        /// equal here. In Java, valueOf returns the shared TRUE or FALSE and equals compares the
        /// values.
        /// </summary>
        public static Boolean valueOf(bool b) { return new Boolean(b); }
        public bool booleanValue() { return value; }
        public override string toString() { return value ? "true" : "false"; }
    }

    public sealed class Integer : Object
    {
        private readonly int value;
        private Integer(int value) { this.value = value; }
        /// <summary>
        /// As with Boolean, equals compares references here, not values as Java's Integer does.
        /// </summary>
        public static Integer valueOf(int i) { return new Integer(i); }
        public override string toString() { return value.ToString(); }
    }

    public sealed class StringBuilder : Object
    {
        private readonly System.Text.StringBuilder sb;
        public StringBuilder(string s) { sb = new System.Text.StringBuilder(s); }
        public StringBuilder append(string s) { sb.Append(s ?? "null"); return this; }
        public override string toString() { return sb.ToString(); }
    }

    public sealed class Class : Object
    {
        internal readonly Type type;
        internal Class(Type type) { this.type = type; }
        public string getName() { return type.FullName; }
    }

    public abstract class Enum : Object
    {
        private readonly string enumName;
        /// <summary>
        /// This stub drops the ordinal, so there is no ordinal() or compareTo as java.lang.Enum
        /// has; only the name is kept.
        /// </summary>
        protected Enum(string name, int ordinal) { enumName = name; }
        public override string toString() { return enumName; }

        public static Enum valueOf(Class c, string name)
        {
            var all = (Enum[])c.type.GetMethod("values").Invoke(null, null);
            return all.FirstOrDefault(e => e.enumName == name) ?? throw new IllegalArgumentException("No enum constant " + c.getName() + "." + name);
        }
    }

    public interface Runnable { void run(); }

    public interface Iterable { java.util.Iterator iterator(); }

    public static class Thread
    {
        public static void sleep(long millis)
        {
            try { System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis)); }
            catch (System.Threading.ThreadInterruptedException) { throw new InterruptedException(); }
        }
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        protected Throwable(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public void printStackTrace() { Console.Error.WriteLine(this); }
        public static void instancehelper_printStackTrace(System.Exception e) { Console.Error.WriteLine(e); }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        protected Exception(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    public class RuntimeException : Exception { public RuntimeException(string message) : base(message) { } }
    public class IllegalArgumentException : RuntimeException { public IllegalArgumentException(string message) : base(message) { } }
    public class InterruptedException : Exception { }
}
