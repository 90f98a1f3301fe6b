/*
 * Resamples a time-stamped input queue onto a fixed millisecond raster and publishes the result as
 * a queue of values marked synthetic. Execute picks one of three fill methods by the configured
 * Mode. Each fill method aligns a time cursor to the raster, walks it from the first input value
 * to the first grid point at or past the query end, and keeps the latest input value at or before
 * the cursor. Stairs repeats that value, Linear interpolates toward the next one, and
 * WeightedAverage integrates the values over each raster cell. All three read the shared
 * configuration, which is stored as three lines of text and edited in a dialog on a cloned copy.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Globalization;
using System.IO;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [FunctionBlock(Name = "Sampling Queue")]
    [Category("Queue")]
    public class SampleQueueFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration
    {
        /// <summary>
        /// Numeric input samples plus the query window (Start, End); when it is null Execute leaves
        /// Output null.
        /// </summary>
        [InputPin(InputType.Queue, TagUsage.Number)]
        public InputQueue Input;

        /// <summary>
        /// Rebuilt on every Execute, always spanning the same Start and End as the input.
        /// </summary>
        [OutputPin(OutputType.Queue, ScadaType.Double)]
        public OutputQueue Output;

        #region IFunctionBlock Members

        public void Execute()
        {
            // Cleared first so a null input yields null rather than the previous run's queue.
            Output = null;
            if (Input == null)
            {
                return;
            }
            List<OutputQueueValue> values;
            switch (_Configuration.Mode)
            {
                case Mode.Stairs:
                    values = FillUpStairs(Input);
                    break;
                case Mode.Linear:
                    values = FillUpLinear(Input);
                    break;
                case Mode.WeightedAverage:
                    values = FillUpWeightedAverage(Input);
                    break;
                // A Mode value outside the three members, such as an integer cast, gives an empty
                // queue that still carries the input's bounds.
                default:
                    values = new List<OutputQueueValue>();
                    break;
            }
            Output = new OutputQueue(Input.Start, Input.End, values.ToArray());
        }

        public Icon Icon
        {
            get { return Resources.SamplingQueue; }
        }
        #endregion
        #region Logic

        /// <summary>
        /// Between input values the output follows a straight line, and after the last value it
        /// holds flat up to End; the list is then trimmed by LimitToQuery, which only this mode
        /// calls.
        /// </summary>
        private List<OutputQueueValue> FillUpLinear(InputQueue input)
        {
            var values = new List<OutputQueueValue>();
            if (input.Values.Length > 0)
            {
                DateTime currentTime = input.Start;
                // Snaps the cursor back onto the raster within its second, e.g. Raster 250 at .370
                // gives 370 % 250 = 120, so .250. Only the millisecond field is used, so a Raster
                // above 1000 just snaps to the whole second, and Raster 0 throws
                // DivideByZeroException.
                while (currentTime.Millisecond % _Configuration.Raster != 0)
                {
                    currentTime = currentTime.AddMilliseconds(-(currentTime.Millisecond % _Configuration.Raster));
                }
                // The first sample is never earlier than the first input value, so there is always
                // an input value at or before the cursor.
                while (currentTime < input.Values[0].TimeStamp)
                {
                    currentTime = currentTime.AddMilliseconds(_Configuration.Raster);
                }

                InputValue inVal = input.Values[0];
                int index = 1;
                InputValue nextVal = null;
                if (index < input.Values.Length)
                {
                    nextVal = input.Values[index];
                }

                // The loop ends after handling the first grid point at or past End; if the aligned
                // cursor is already past End, only one pass runs.
                bool doLastStep = currentTime > input.End;
                while (true)
                {
                    // Moves inVal to the latest value stamped at or before the cursor; index stays
                    // one past inVal and points at nextVal.
                    while ((nextVal != null) && (nextVal.TimeStamp <= currentTime))
                    {
                        inVal = nextVal;
                        nextVal = null;
                        index++;
                        if (index < input.Values.Length)
                        {
                            nextVal = input.Values[index];
                        }
                    }
                    if (nextVal != null)
                    {
                            // This gap is always positive, because nextVal lies after the cursor
                            // and inVal at or before it. Example: 10 at 0 s, 20 at 4 s, cursor at
                            // 1 s gives 10 + 10 / 4 * 1 = 12.5.
                            var timestampDif = (nextVal.TimeStamp - inVal.TimeStamp);
                            var timestampCurrentDif = currentTime - inVal.TimeStamp;
                            var inD = Convert.ToDouble(inVal.Value);
                            var outD = Convert.ToDouble(nextVal.Value);
                            var difD = outD - inD;
                            var inOutDifD = difD / (timestampDif.TotalSeconds) * timestampCurrentDif.TotalSeconds;
                            var calcD = inD + inOutDifD;
                            values.Add(new OutputQueueValue(currentTime, calcD, inVal.TagState | TagState.Synthetic));
                    }
                    else if (currentTime <= input.End)
                    {
                        // After the last input value the value is held, but no sample is added
                        // past End.
                        values.Add(new OutputQueueValue(currentTime, inVal.Value, inVal.TagState | TagState.Synthetic));
                    }
                    if (doLastStep)
                    {
                        break;
                    }
                    currentTime = currentTime.AddMilliseconds(_Configuration.Raster);
                    doLastStep = currentTime >= input.End;
                }
            }
            LimitToQuery(input, values);
            return values;
        }

        /// <summary>
        /// Uses the same cursor walk as FillUpLinear but repeats the latest value unchanged. A grid
        /// point past End still gets a sample while later input values exist, and no trimming is
        /// applied.
        /// </summary>
        private List<OutputQueueValue> FillUpStairs(InputQueue input)
        {
            var values = new List<OutputQueueValue>();
            if (input.Values.Length > 0)
            {
                DateTime currentTime = input.Start;
                while (currentTime.Millisecond % _Configuration.Raster != 0)
                {
                    currentTime = currentTime.AddMilliseconds(-(currentTime.Millisecond % _Configuration.Raster));
                }
                while (currentTime < input.Values[0].TimeStamp)
                {
                    currentTime = currentTime.AddMilliseconds(_Configuration.Raster);
                }
                InputValue inVal = input.Values[0];
                int index = 1;
                InputValue nextVal = null;
                if (index < input.Values.Length)
                {
                    nextVal = input.Values[index];
                }

                bool doLastStep = currentTime > input.End;
                while (true)
                {
                    while ((nextVal != null) && (nextVal.TimeStamp <= currentTime))
                    {
                        inVal = nextVal;
                        nextVal = null;
                        index++;
                        if (index < input.Values.Length)
                        {
                            nextVal = input.Values[index];
                        }
                    }
                    if ((nextVal != null) || (currentTime <= input.End))
                    {
                        values.Add(new OutputQueueValue(currentTime, inVal.Value, inVal.TagState | TagState.Synthetic));
                    }
                    if (doLastStep)
                    {
                        break;
                    }
                    currentTime = currentTime.AddMilliseconds(_Configuration.Raster);
                    doLastStep = currentTime >= input.End;
                }
            }
            return values;
        }

        /// <summary>
        /// Each sample is the time-weighted mean of the input over [cursor, cursor + Raster],
        /// stamped at the cell's midpoint.
        /// </summary>
        private List<OutputQueueValue> FillUpWeightedAverage(InputQueue input)
        {
            List<OutputQueueValue> values = new List<OutputQueueValue>();
            if (input.Values.Length > 0)
            {
                DateTime currentTime = input.Start;
                while (currentTime.Millisecond % _Configuration.Raster != 0)
                {
                    currentTime = currentTime.AddMilliseconds(-(currentTime.Millisecond % _Configuration.Raster));
                }
                while (currentTime < input.Values[0].TimeStamp)
                {
                    currentTime = currentTime.AddMilliseconds(_Configuration.Raster);
                }
                InputValue inVal = input.Values[0];
                int index = 1;
                InputValue nextVal = null;
                if (index < input.Values.Length)
                {
                    nextVal = input.Values[index];
                }

                bool doLastStep = currentTime > input.End;
                while (true)
                {
                    while ((nextVal != null) && (nextVal.TimeStamp <= currentTime))
                    {
                        inVal = nextVal;
                        nextVal = null;
                        index++;
                        if (index < input.Values.Length)
                        {
                            nextVal = input.Values[index];
                        }
                    }
                    if ((nextVal != null) || (currentTime <= input.End))
                    {
                        // Integer division, so Raster 1001 puts the stamp 500 ms into the cell.
                        var plotTimeStamp = currentTime.AddMilliseconds(_Configuration.Raster / 2);
                        var averageEnd = currentTime.AddMilliseconds(_Configuration.Raster);
                        // index - 1 is the position of inVal, the value in force at the start of
                        // the cell.
                        var avg = _AverageInInterval(input, index - 1, currentTime, averageEnd);
                        // The tag state is always Ok plus Synthetic, whatever the input states
                        // were.
                        values.Add(new OutputQueueValue(plotTimeStamp, avg, TagState.Synthetic | TagState.Ok));
                    }
                    if (doLastStep)
                    {
                        break;
                    }
                    currentTime = currentTime.AddMilliseconds(_Configuration.Raster);
                    doLastStep = currentTime >= input.End;
                }
            }
            return values;
        }

        /// <summary>
        /// Clamps dt into [start, end].
        /// </summary>
        private DateTime _Limit(DateTime dt, DateTime start, DateTime end)
        {
            var returnValue = dt;
            if (returnValue > end)
            {
                returnValue = end;
            }
            if (returnValue < start)
            {
                returnValue = start;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns how long [d1, d2] overlaps [start, end]; if both ends lie on the same side
        /// outside the window, they clamp to the same bound and the result is zero.
        /// </summary>
        public TimeSpan _IntervalTimeSpan(DateTime d1, DateTime d2, DateTime start, DateTime end)
        {
            var begin = _Limit(d1, start, end);
            var end2 = _Limit(d2, start, end);
            return end2 - begin;
        }

        /// <summary>
        /// Each value is weighted by the share of [begin, end] it stays in force. Example: begin 0
        /// s, end 1 s, 10 from -0.5 s, 20 from 0.5 s, next value at 2 s: 10 * 0.5 + 20 * 0.5 = 15.
        /// </summary>
        private double _AverageInInterval(InputQueue input, int currentIndex, DateTime begin, DateTime end)
        {
            var difference = end - begin;
            double sum = 0;
            InputValue prev = null;
            // Runs one index past the array, so the last value (current null) is weighted up to
            // end.
            for (int i = currentIndex; i <= input.Values.Length; i++)
            {
                // Stops once the previous value starts at or after end, because it cannot overlap
                // the cell.
                if ((prev != null) && (prev.TimeStamp >= end))
                {
                    break;
                }
                InputValue current = null;
                if (i < input.Values.Length)
                {
                    current = input.Values[i];
                }
                // The first pass has prev null and only seeds prev with the value at currentIndex.
                if ((current != null) && (prev != null))
                {
                    var interval = _IntervalTimeSpan(prev.TimeStamp, current.TimeStamp, begin, end);
                    sum += Convert.ToDouble(prev.Value) * interval.TotalSeconds / difference.TotalSeconds;
                }
                else
                    if (prev != null)
                {
                    var interval = _IntervalTimeSpan(prev.TimeStamp, end, begin, end);
                    sum += Convert.ToDouble(prev.Value) * interval.TotalSeconds / difference.TotalSeconds;
                }
                prev = current;
            }
            return sum;
        }

        /// <summary>
        /// Removes leading samples while the second one is still before Start, so at most one
        /// sample stays before Start; the end is trimmed the same way against End. Lists with fewer
        /// than two samples are left as they are.
        /// </summary>
        private void LimitToQuery(InputQueue input, List<OutputQueueValue> values)
        {
            while ((values.Count >= 2) && (values[1].TimeStamp < input.Start))
            {
                values.RemoveAt(0);
            }
            while ((values.Count >= 2) && (values[values.Count - 2].TimeStamp > input.End))
            {
                values.RemoveAt(values.Count - 1);
            }
        }

        #endregion
        #region Configuration
        /// <summary>
        /// Settings for the resampling mode and raster step, kept as one object so the dialog can
        /// edit a copy.
        /// </summary>
        public class ConfigurationData
        {
            /// <summary>
            /// Not initialized, so it defaults to Stairs, the first enum member.
            /// </summary>
            public Mode Mode;

            /// <summary>
            /// Step between output samples in milliseconds; it must be nonzero for the alignment
            /// modulo.
            /// </summary>
            public int Raster = 1000;

            /// <summary>
            /// Expects exactly the three lines written by Serialize. A wrong first line throws
            /// FormatException, and a bad mode name or number throws from Enum.Parse or int.Parse.
            /// Mode is stored before Raster is parsed, so a failure on the third line leaves the
            /// new Mode in place.
            /// </summary>
            public void Deserialize(string source)
            {
                using (StringReader sr = new StringReader(source))
                {
                    string line = sr.ReadLine();

                    if (line != "Version=1")
                    {
                        throw new FormatException("The Configuration's version is not supported");
                    }

                    line = sr.ReadLine();
                    Mode = (Mode)Enum.Parse(typeof(Mode), line);

                    line = sr.ReadLine();
                    Raster = int.Parse(line, CultureInfo.InvariantCulture);
                }
            }

            /// <summary>
            /// Writes the version tag, the mode name and the raster in invariant culture, one per
            /// line.
            /// </summary>
            public string Serialize()
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("Version=1");
                sb.AppendLine(Mode.ToString());
                sb.AppendLine(Raster.ToString(CultureInfo.InvariantCulture));
                return sb.ToString();
            }
            /// <summary>
            /// Copies both fields so the dialog can change its copy without touching the live
            /// settings.
            /// </summary>
            public ConfigurationData Clone()
            {
                return new ConfigurationData()
                {
                    Mode = Mode,
                    Raster = Raster
                };
            }
        }

	    /// <summary>
	    /// Selects the fill method Execute uses.
	    /// </summary>
	    public enum Mode
	    {
            Stairs,
            Linear,
            WeightedAverage
	    }


        /// <summary>
        /// Read by all fill methods on every Execute; replaced as a whole only when the dialog is
        /// accepted.
        /// </summary>
        private ConfigurationData _Configuration = new ConfigurationData();


        /// <summary>
        /// The getter serializes to text, and the setter parses into the existing instance.
        /// </summary>
        public string Configuration
        {
            get { return _Configuration.Serialize(); }
            set { _Configuration.Deserialize(value); }
        }

        /// <summary>
        /// The dialog edits a clone, and the live settings are replaced with a further clone only
        /// on OK. Returns true exactly when the settings changed hands.
        /// </summary>
        public bool ShowConfiguration(IWin32Window hwndParent)
        {
            using SampleQueueFunctionBlockConfiguration dlg = new SampleQueueFunctionBlockConfiguration();
            dlg.Configuration = _Configuration.Clone();
            if (dlg.ShowDialog(hwndParent) == DialogResult.OK)
            {
                _Configuration = dlg.Configuration.Clone();
                return true;
            }
            return false;
        }

        #endregion
    }
}
