// Stand-in for org.apache.log4j.Logger as com.milefen.msp.cpdb.lfasr calls it: info, warn and error go to standard error;
// debug is dropped (an INFO-level root logger).
using System;

namespace org.apache.log4j
{
    public sealed class Logger : java.lang.Object
    {
        private readonly string name;
        private Logger(string name) { this.name = name; }

        public static Logger getLogger(java.lang.Class c) { return new Logger(c.getName()); }

        public void debug(object message) { }
        public void info(object message) { Write("INFO", message, null); }
        public void warn(object message) { Write("WARN", message, null); }
        public void error(object message) { Write("ERROR", message, null); }
        public void error(object message, Exception e) { Write("ERROR", message, e); }

        private void Write(string level, object message, Exception e)
        {
            Console.Error.WriteLine("{0:HH:mm:ss,fff} {1} {2} - {3}{4}", DateTime.Now, level, name, message,
                e == null ? "" : Environment.NewLine + e);
        }
    }
}
