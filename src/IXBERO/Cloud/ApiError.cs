namespace IXBERO.Cloud
{
    /// <summary>
    /// Why a call to a cloud server failed.
    /// </summary>
    public class ApiError
    {
        /// <summary>
        /// The server could not be reached (Status is then 0).
        /// </summary>
        public bool NoInternet { get; set; }

        /// <summary>
        /// The server failed (a 5xx status) or answered with something the client cannot use.
        /// </summary>
        public bool ServerError { get; set; }

        public string Error { get; set; }

        /// <summary>
        /// The server's own code for the failure, such as a duplicate player name; 0 when it gave
        /// none.
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// The HTTP status; 0 when no answer came.
        /// </summary>
        public int Status { get; set; }
    }
}
