/*
 * Exception that pairs a message with the inner exception it wraps.
 */
using System;

namespace SOLRELIO.Sys
{
    public class ServerException : Exception
    {
        public int Code { get; private set; }
        public ServerException(string message, Exception ex) : base(message, ex) { }
    }
}
