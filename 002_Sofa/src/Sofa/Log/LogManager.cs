using System.Diagnostics;

namespace Sofa.Log
{
    public static class LogManager
    {
        /// <summary>
        /// Names the logger after the class whose static initializer or method calls this.
        /// </summary>
        public static ILogger GetCurrentClassLogger()
            => new TraceLogger( new StackFrame( 1 ).GetMethod()?.DeclaringType?.FullName ?? "Sofa" );

        /// <summary>
        /// Writes to System.Diagnostics.Trace, so the messages reach every trace listener, the
        /// debugger's output among them.
        /// </summary>
        class TraceLogger : ILogger
        {
            readonly string name;

            public TraceLogger( string name ) => this.name = name;

            public void Debug( string message ) => Trace.WriteLine( message, name );
        }
    }
}
