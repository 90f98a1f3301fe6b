namespace Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks
{
    /// <summary>
    /// Bits of the status PM-QUALITY writes back for the production unit.
    /// </summary>
    public enum BitQualityStatusValues
    {
        QualityQualityRequested = 0x02
    }
}
