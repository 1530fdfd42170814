/*
 * Exception carrying a message plus an integer code, which defaults to zero.
 */
using System;

namespace SOLRELIO.Sys
{
    public class UserMessageException : Exception
    {
        public int Code { get; private set; }

        public UserMessageException(string message, int code = 0) : base(message) {
            Code = code;
        }

    }
}
