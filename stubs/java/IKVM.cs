// Stand-in for IKVM's runtime (IKVM.Attributes, IKVM.Runtime.ByteCodeHelper, ikvm.internal.ClassLiteral,
// ikvm.lang.IterableEnumerator) as used by com.milefen.msp.cpdb.lfasr's IKVM-compiled code: called members only.
using System;

namespace IKVM.Attributes
{
    [Flags]
    public enum Modifiers : ushort
    {
        Public = 0x1, Private = 0x2, Static = 0x8, Final = 0x10, Super = 0x20, Synthetic = 0x1000, Enum = 0x4000
    }

    // Metadata only: IKVM keeps the Java view of a member in these; nothing here reads them.
    public sealed class ModifiersAttribute : Attribute { public ModifiersAttribute(Modifiers modifiers) { } }
    public sealed class SignatureAttribute : Attribute { public SignatureAttribute(string signature) { } }
    public sealed class LineNumberTableAttribute : Attribute
    {
        public LineNumberTableAttribute(byte[] table) { }
        public LineNumberTableAttribute(int line) { }
    }
    public sealed class ThrowsAttribute : Attribute { public ThrowsAttribute(string[] classes) { } }
    public sealed class InnerClassAttribute : Attribute { public InnerClassAttribute(string name, Modifiers modifiers) { } }
    public sealed class ImplementsAttribute : Attribute { public ImplementsAttribute(string[] interfaces) { } }
    public sealed class SourceFileAttribute : Attribute { public SourceFileAttribute(string file) { } }
    public sealed class HideFromJavaAttribute : Attribute { }
}

namespace IKVM.Runtime
{
    public static class ByteCodeHelper
    {
        public enum MapFlags { None, Unused }

        // Only exceptions that are Java exceptions (the stand-ins throw java.* ones) are caught by a
        // Java catch block; any other .NET exception gives null and is rethrown by the caller.
        public static T MapException<T>(Exception x, MapFlags mode) where T : Exception
        {
            return x as T;
        }
    }
}

namespace ikvm.@internal
{
    public static class ClassLiteral<T>
    {
        public static readonly java.lang.Class Value = new java.lang.Class(typeof(T));
    }
}

namespace ikvm.lang
{
    public sealed class IterableEnumerator : System.Collections.IEnumerator
    {
        private readonly java.lang.Iterable iterable;
        private java.util.Iterator iterator;

        public IterableEnumerator(java.lang.Iterable iterable)
        {
            this.iterable = iterable;
            Reset();
        }

        public object Current { get; private set; }

        public bool MoveNext()
        {
            if (!iterator.hasNext()) return false;
            Current = iterator.next();
            return true;
        }

        public void Reset() { iterator = iterable.iterator(); }
    }
}
