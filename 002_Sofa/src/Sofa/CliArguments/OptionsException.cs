/*
 * Thrown by ArgumentParser for an unknown key, with the help text in the message.
 */
using System;

namespace Sofa.CliArguments
{
    public class OptionsException : Exception
    {
        public OptionsException( string message ) : base( message ) { }
    }
}
