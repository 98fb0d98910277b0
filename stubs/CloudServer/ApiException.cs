// Stand-in for the game's servers: a refused call, answered as {"errorCode": N, "error": "..."}.
using System;

namespace CloudServer
{
    public sealed class ApiException : Exception
    {
        public ApiException(int status, int errorCode, string message) : base(message)
        {
            Status = status;
            ErrorCode = errorCode;
        }

        public int Status { get; private set; }
        public int ErrorCode { get; private set; }
    }
}
