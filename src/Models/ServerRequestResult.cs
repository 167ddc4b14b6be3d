/*
 * Outcome of a server request: a failure flag, an error ID, and separate messages for the log and
 * for the user.
 */
namespace CyveLia.Models
{
    public class ServerRequestResult
    {
        public bool IsFailed { get; set; }
        public string? ErrorMessageForLog { get; set; }
        public int ErrorID { get; set; }
        public string? ErrorMessageUserFriendly { get; set; }

        /// <summary>
        /// Both factories leave ErrorID at -1 and both messages null, and they differ only in
        /// IsFailed.
        /// </summary>
        public static ServerRequestResult DefaultSuccessResult() => new() { IsFailed = false, ErrorID = -1 };
        public static ServerRequestResult DefaultFailedResult() => new() { IsFailed = true, ErrorID = -1 };
    }
}
