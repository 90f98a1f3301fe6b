using System;

namespace Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks
{
    /// <summary>
    /// The batch period TimeBatch computes each cycle. Compared by value, so a batch read back
    /// from the RuntimeState equals the one computed again after a restart.
    /// </summary>
    public class BatchInfo
    {
        public bool Active = false;
        public DateTime Start;
        public DateTime End;
        // "" rather than null, as a RuntimeState read back gives it for day, week and month batches.
        public string ShiftName = "";

        public BatchInfo()
        {
        }

        public override bool Equals( object obj )
        {
            var other = obj as BatchInfo;
            if( other == null ) return false;

            return Active == other.Active && Start == other.Start && End == other.End && ShiftName == other.ShiftName;
        }

        public override int GetHashCode()
        {
            return Start.GetHashCode() ^ End.GetHashCode();
        }
    }
}
