/*
 * Writes a RangeParser's ranges to a state stream and reads them back field by field. The layout
 * is a version number, the count, then per range a label string and Value1, Value1Hex, Operation
 * as int, Value2 and Value2Hex. Deserialize reads the version and labels but discards them, and
 * its read order must mirror the write order.
 */
using System;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    static class RangeParserHelper
    {
        public static void Serialize( StateWriter w, RangeParser rangeParser)
        {
            w.WriteInt32(1);
            w.WriteInt32(rangeParser.Items.Count);
            for (int i = 0; i < rangeParser.Items.Count; i++)
            {
                w.WriteString(String.Format("Range Definition {0}:", i));
                RangeParser.Range range = rangeParser.Items[i];

                w.WriteDouble(range.Value1);
                w.WriteBool(range.Value1Hex);
                w.WriteInt32((int)range.Operation);
                w.WriteDouble(range.Value2);
                w.WriteBool(range.Value2Hex);
            }
        }

        public static RangeParser Deserialize(StateReader r)
        {
            r.ReadInt32(); // Version 

            RangeParser rangeParser = new RangeParser();
            int items = r.ReadInt32();
            for (int i = 0; i < items; i++)
            {
                r.ReadString();
                // C# evaluates arguments left to right, so these reads run in the constructor's
                // parameter order, which matches the write order.
                RangeParser.Range range = new RangeParser.Range(r.ReadDouble(), r.ReadBool(), (RangeParser.Operation)r.ReadInt32(), r.ReadDouble(), r.ReadBool());
                rangeParser.Items.Add(range);
            }

            return rangeParser;
        }
    }
}
