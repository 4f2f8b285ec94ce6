/*
 * Declares settable From and To long values plus an error flag and message for implementers to
 * carry.
 */
namespace Branelor.CMOS.FileIO
{
    public interface IToolDataIO
    {
        long From
        {
            get;
            set;
        }

        long To
        {
            get;
            set;
        }

        bool HasError
        {
            get;
            set;
        }

        string ErrorMessage
        {
            get;
            set;
        }
    }
}
