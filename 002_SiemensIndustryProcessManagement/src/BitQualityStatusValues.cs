namespace Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks
{
    /// <summary>
    /// Bits of the status tag the quality system writes back for the production unit (the State pins).
    /// </summary>
    public enum BitQualityStatusValues
    {
        QualityQualityRequested = 0x02
    }
}
