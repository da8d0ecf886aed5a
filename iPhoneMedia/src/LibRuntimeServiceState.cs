/*
 * Service states: Stopped is 0 and so the default, followed by Starting 1, Started 2 and Stopping
 * 3.
 */
namespace iPhoneMedia
{
    public enum LibRuntimeServiceState
    {
        Starting = 1,
        Started = 2,
        Stopped = 0,
        Stopping = 3
    }
}
