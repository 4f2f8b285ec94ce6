/*
 * Pairs a success flag with a message. The private constructor leaves the two factories as the
 * only way to build one: success always carries an empty message, and failure carries the caller's
 * message.
 */
namespace Branelor.Tools
{
    /// <summary>
    /// Outcome of an operation: OK, or failed with a message.
    /// </summary>
    public class ResultTuple
    {
        private readonly bool ok;

        private ResultTuple(bool ok, string message)
        {
            this.ok = ok;
            Message = message;
        }

        public string Message { get; private set; }

        public bool IsOK()
        {
            return ok;
        }

        public static ResultTuple CreateOkTuple()
        {
            return new ResultTuple(true, "");
        }

        public static ResultTuple CreateFailTuple(string message)
        {
            return new ResultTuple(false, message);
        }
    }
}
