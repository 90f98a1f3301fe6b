/*
 * Names four interval kinds a time batch can use, numbered from 0 to 3.
 */
namespace Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks
{
    public enum TimeBatchInterval
    {
        Day = 0,

        Week = 1,

        Month = 2,

        Shift = 3
    }
}
