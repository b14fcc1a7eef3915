/*
 * Logging contract. LogManager's trace logger sends Debug messages to Trace.
 */
namespace Sofa.Log
{
    public interface ILogger
    {
        void Debug( string message );
    }
}
