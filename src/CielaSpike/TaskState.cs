/*
 * Names the five stages a CielaSpike task can be in.
 */
namespace CielaSpike
{
    public enum TaskState
    {
        Init,
        Running,
        Done,
        Cancelled,
        Error
    }
}
