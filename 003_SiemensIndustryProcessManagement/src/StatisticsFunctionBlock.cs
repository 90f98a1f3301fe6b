/*
 * Computes statistics over the numeric values in a time-bounded input queue: count, minimum,
 * maximum, range, sum, average, standard deviation, variance and time integral, each on its own
 * output pin. Execute first resets every output, then runs each enabled calculation through
 * Values. Values yields the values strictly inside the Start–End window, plus border values that
 * depend on that calculation's ProcessingType. Each statistic has its own CalculationConfiguration
 * inside ConfigurationClass, which is serialized through the Configuration property, edited in a
 * dialog and read by IsPinEnabled to show or hide pins. When a calculation finds no usable values,
 * it outputs its DefaultValue instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
	[FunctionBlock(Name="Statistics"), Category("Queue")]
	public class StatisticsFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration, IFunctionBlockDynamicPins
	{
		/// <summary>
		/// Only the average reads this: Unweighted divides the sum by the count, and Weighted
		/// divides the time integral by the window length in seconds; with NotApplicable, Execute
		/// leaves the average at 0.0 rather than the default.
		/// </summary>
		public enum CalculationType
		{
			NotApplicable,
			Weighted,
			Unweighted
		}

		/// <summary>
		/// Values tests each bit on its own, so WithBorderValues (value 3) adds both the Start and
		/// the End border values.
		/// </summary>
		[Flags]
		public enum ProcessingType
		{
			NoBorderValues			= 0,
			WithLeftBorderValues 	= 1,
			WithRightBorderValues	= 2,
			WithBorderValues		= WithLeftBorderValues | WithRightBorderValues
		}

		/// <summary>
		/// Settings for one statistic; Enabled starts false here and is switched on either by Read
		/// or by Parse of an empty string.
		/// </summary>
		public class CalculationConfiguration
		{
			public CalculationConfiguration(bool generateBorderValues, ProcessingType processingType, CalculationType calculationType)
			{
				this.Enabled = false;
				this.GenerateBorderValues = generateBorderValues;
				this.ProcessingType = processingType;
				this.CalculationType = calculationType;
				this.DefaultValue = 0.0;
			}

			public bool Enabled { get; set; }
			public bool GenerateBorderValues { get; set; }
			public ProcessingType ProcessingType { get; set; }
			public CalculationType CalculationType { get; set; }
			public double DefaultValue { get; set; }

			/// <summary>
			/// Field order must match Read, which reads DefaultValue only for version 2 and up and
			/// Enabled only for version 3 and up, so these two fields have to stay last.
			/// </summary>
			public void Write(StateWriter w)
			{
				w.WriteBool(GenerateBorderValues);
				w.WriteInt32((int)this.ProcessingType);
				w.WriteInt32((int)this.CalculationType);
				w.WriteDouble(this.DefaultValue);
				w.WriteBool(this.Enabled);
			}

			/// <summary>
			/// A stream below version 3 carries no Enabled flag, so the calculation is switched on;
			/// below version 2, DefaultValue keeps what the object already held (0.0 for a fresh
			/// instance).
			/// </summary>
			public void Read(StateReader r)
			{
				this.GenerateBorderValues = r.ReadBool();
				this.ProcessingType = (ProcessingType)r.ReadInt32();
				this.CalculationType = (CalculationType)r.ReadInt32();
				if (r.Version >= 2)
				{
					this.DefaultValue = r.ReadDouble();
				}
				if (r.Version >= 3)
				{
					this.Enabled = r.ReadBool();
				}
				else
				{
					this.Enabled = true;
				}
			}

		}
		/// <summary>
		/// Stamped into every string that ToString produces; Read checks the reader's version to
		/// decide which trailing fields are present.
		/// </summary>
		private const int CurrentConfigurationVersion = 3;	

		/// <summary>
		/// One CalculationConfiguration per output pin; the integral defaults to synthesized values
		/// at both borders so it covers the whole window, and the average defaults to Unweighted.
		/// </summary>
		public class ConfigurationClass
		{
            public CalculationConfiguration NCalculation					= new CalculationConfiguration(false, ProcessingType.NoBorderValues			, CalculationType.NotApplicable);
			public CalculationConfiguration MinCalculation					= new CalculationConfiguration(false, ProcessingType.NoBorderValues			, CalculationType.NotApplicable);
			public CalculationConfiguration MaxCalculation					= new CalculationConfiguration(false, ProcessingType.NoBorderValues			, CalculationType.NotApplicable);

            public CalculationConfiguration RangeCalculation				= new CalculationConfiguration(false, ProcessingType.NoBorderValues			, CalculationType.NotApplicable);
			public CalculationConfiguration SumCalculation				    = new CalculationConfiguration(false, ProcessingType.NoBorderValues			, CalculationType.NotApplicable);
			public CalculationConfiguration AvgCalculation				    = new CalculationConfiguration(false, ProcessingType.NoBorderValues			, CalculationType.Unweighted		);

			public CalculationConfiguration StdDevCalculation				= new CalculationConfiguration(false, ProcessingType.NoBorderValues			, CalculationType.NotApplicable		);
			public CalculationConfiguration VarianceCalculation				= new CalculationConfiguration(false, ProcessingType.NoBorderValues			, CalculationType.NotApplicable		);

			public CalculationConfiguration IntegralCalculation				= new CalculationConfiguration(true , ProcessingType.WithBorderValues		, CalculationType.NotApplicable		);

			/// <summary>
			/// Each name string is read back and discarded by Read, which relies only on this fixed
			/// order, so any added or reordered entry must change both methods together.
			/// </summary>
			public void Write(StateWriter w)
			{
				w.WriteString("Average"); this.AvgCalculation.Write(w);
				w.WriteString("Integral"); this.IntegralCalculation.Write(w);
				w.WriteString("Max"); this.MaxCalculation.Write(w);
				w.WriteString("Min"); this.MinCalculation.Write(w);
				w.WriteString("N"); this.NCalculation.Write(w);
				w.WriteString("Range"); this.RangeCalculation.Write(w);
				w.WriteString("StdDev"); this.StdDevCalculation.Write(w);
				w.WriteString("Sum"); this.SumCalculation.Write(w);
				w.WriteString("Variance"); this.VarianceCalculation.Write(w);
			}

			public void Read(StateReader r)
			{
				r.ReadString(); this.AvgCalculation.Read(r);
				r.ReadString(); this.IntegralCalculation.Read(r);
				r.ReadString(); this.MaxCalculation.Read(r);
				r.ReadString(); this.MinCalculation.Read(r);
				r.ReadString(); this.NCalculation.Read(r);
				r.ReadString(); this.RangeCalculation.Read(r);
				r.ReadString(); this.StdDevCalculation.Read(r);
				r.ReadString(); this.SumCalculation.Read(r);
				r.ReadString(); this.VarianceCalculation.Read(r);

			}

			public override string ToString()
			{
				// Written at the current version, so Parse of this text restores every field,
				// including Enabled and DefaultValue.
				StateWriter w = new StateWriter(CurrentConfigurationVersion);
				Write(w);
				return "" + w;
			}

			/// <summary>
			/// An empty string means nothing is stored, so all nine calculations are enabled with
			/// their constructor defaults.
			/// </summary>
			public static ConfigurationClass Parse(string s)
			{
				ConfigurationClass result = new ConfigurationClass();
				if (s.Length > 0)
				{
					StateReader r = new StateReader(s);
					result.Read(r);
				}
				else
				{
					result.AvgCalculation.Enabled = true;
					result.IntegralCalculation.Enabled = true;
					result.MaxCalculation.Enabled = true;
					result.MinCalculation.Enabled = true;
					result.NCalculation.Enabled = true;
					result.RangeCalculation.Enabled = true;
					result.StdDevCalculation.Enabled = true;
					result.SumCalculation.Enabled = true;
					result.VarianceCalculation.Enabled = true;
				}
				return result;
			}
		}
		/// <summary>
		/// Starts with every calculation enabled, because Parse of an empty string turns them all
		/// on.
		/// </summary>
		private ConfigurationClass _Configuration = ConfigurationClass.Parse("");

		[InputPin(InputType.Queue, TagUsage.Number)]
		public InputQueue Input;

		[OutputPin(ScadaType.SDWord)]
		public OutputValue N;

		[OutputPin(ScadaType.Double)]
		public OutputValue2 Min;

		[OutputPin(ScadaType.Double)]
		public OutputValue2 Max;

		[OutputPin(ScadaType.Double)]
		public OutputValue Range;

		[OutputPin(ScadaType.Double)]
		public OutputValue Sum;

		[OutputPin(ScadaType.Double)]
		public OutputValue Average;

		[OutputPin(ScadaType.Double)]
		public OutputValue StdDev;

		[OutputPin(ScadaType.Double)]
		public OutputValue Variance;

		[OutputPin(ScadaType.Double)]
		public OutputValue Integral;

		public void Execute()
		{
			if (this.Input == null)
			{
				return;
			}
			// Outputs are reset before any calculation, so a disabled statistic publishes 0, and
			// Min and Max are stamped at Input.Start.
			this.Min = new OutputValue2(this.Input.Start, 0);
			this.Max = new OutputValue2(this.Input.Start, 0);
			this.Range = new OutputValue(0);
			this.Sum = new OutputValue(0);
			this.Average = new OutputValue(0);
			this.StdDev = new OutputValue(0);
			this.Variance = new OutputValue(0);
			this.Integral = new OutputValue(0);
			this.N = new OutputValue(0);

            double minValue;
            DateTime minTimestamp;
            double maxValue;
            DateTime maxTimestamp;
            int count;

			//Minimum
			if (this._Configuration.MinCalculation.Enabled)
			{
                count = 0;
                // Min, Max and Range each call CalculateMinMax with their own configuration,
                // because their border handling can differ; only the minimum is used here.
                CalculateMinMax(this._Configuration.MinCalculation, out minValue, out minTimestamp, out maxValue, out maxTimestamp, out count);

				// A count of 0 means no values were yielded: the timestamp stays at Input.Start
				// and DefaultValue is published.
				this.Min = new OutputValue2(minTimestamp, (count != 0) ? minValue : this._Configuration.MinCalculation.DefaultValue);
			}
			//Maximum
			if (this._Configuration.MaxCalculation.Enabled)
			{
                count = 0;
                CalculateMinMax(this._Configuration.MaxCalculation, out minValue, out minTimestamp, out maxValue, out maxTimestamp, out count);

				this.Max = new OutputValue2(maxTimestamp, (count != 0) ?maxValue : this._Configuration.MaxCalculation.DefaultValue);
			}
			//Range
			if (this._Configuration.RangeCalculation.Enabled)
			{
                count = 0;
                CalculateMinMax(this._Configuration.RangeCalculation, out minValue, out minTimestamp, out maxValue, out maxTimestamp, out count);

				// For values 3, 7 and 5, min is 3 and max is 7, so Range is 4.
				this.Range = new OutputValue((count != 0) ? maxValue - minValue : this._Configuration.RangeCalculation.DefaultValue);
			}

			int totalCount;

			//Sum
			if (this._Configuration.SumCalculation.Enabled)
			{
				// A null sum signals an empty enumeration, which is different from values that add
				// up to zero.
				double? sum = CalculateSum(this._Configuration.SumCalculation, out totalCount);

				this.Sum = new OutputValue(sum.HasValue ? sum.Value : this._Configuration.SumCalculation.DefaultValue);
			}
			//Average
			if (this._Configuration.AvgCalculation.Enabled)
			{
				double avg = 0.0;
				if (this._Configuration.AvgCalculation.CalculationType == CalculationType.Unweighted)
				{
					// Example: values 2, 4 and 9 give a sum of 15 and a count of 3, so avg is 5.
					double? sum = CalculateSum(this._Configuration.AvgCalculation, out totalCount);
					if ((sum != null) && (totalCount > 0))
					{
						avg = sum.Value/totalCount;
					}
					else
					{
						avg = this._Configuration.AvgCalculation.DefaultValue;
					}
				}
				else if (this._Configuration.AvgCalculation.CalculationType == CalculationType.Weighted)
				{
					// The divisor is the raw window length, while the integral uses the queue's
					// own spans; see CalculateIntegralOverSeconds for a worked example.
					double overallSeconds = (this.Input.End-this.Input.Start).TotalSeconds;
					double? integralSeconds = CalculateIntegralOverSeconds(this._Configuration.AvgCalculation);
					if ((integralSeconds != null) && (overallSeconds > 0.0))
					{
						avg = integralSeconds.Value / overallSeconds;
					}
					else
					{
						avg = this._Configuration.AvgCalculation.DefaultValue;
					}
				}
				this.Average = new OutputValue(avg);
			}

			//StdDev
			if (this._Configuration.StdDevCalculation.Enabled)
			{
				double? variance = CalculateVariance(this._Configuration.StdDevCalculation);
				// Standard deviation is the square root of the sample variance; values 1, 2 and 3
				// give a variance of 1, so StdDev is 1. It needs at least two values.
				this.StdDev = new OutputValue(variance.HasValue ? Math.Sqrt(variance.Value) : this._Configuration.StdDevCalculation.DefaultValue);
			}

			//Variance
			if (this._Configuration.VarianceCalculation.Enabled)
			{
				double?variance = CalculateVariance(this._Configuration.VarianceCalculation);
				this.Variance = new OutputValue(variance.HasValue ? variance.Value : this._Configuration.VarianceCalculation.DefaultValue);
			}

			//Integral
			if (this._Configuration.IntegralCalculation.Enabled)
			{
				double? integralSeconds = CalculateIntegralOverSeconds(this._Configuration.IntegralCalculation);
				this.Integral = new OutputValue(integralSeconds.HasValue ? integralSeconds.Value : this._Configuration.IntegralCalculation.DefaultValue);
			}

			//N
			if(this._Configuration.NCalculation.Enabled)
			{
				int n = this.CalculateCount(this._Configuration.NCalculation);

				// A count of zero publishes DefaultValue in place of 0.
				this.N = new OutputValue((n != 0) ? n : this._Configuration.NCalculation.DefaultValue);
			}

		}

		public System.Drawing.Icon Icon
		{
			get
			{
				return Resources.Statistics;
			}
		}

		/// <summary>
		/// The first value seeds both extremes. The comparisons are strict, so on ties the earliest
		/// timestamp wins. Example: 5, 3, 8, 3 gives a min of 3 at the second value and a max of 8
		/// at the third. A value lower than the current minimum cannot exceed the maximum, so the
		/// else-if loses nothing.
		/// </summary>
		private void CalculateMinMax(StatisticsFunctionBlock.CalculationConfiguration c, out double minValue, out DateTime minTimestamp,
			out double maxValue, out DateTime maxTimestamp, out int count)
		{
			count = 0;
			InputValue currentIV = null;
            minValue = 0;
            maxValue = 0;
            minTimestamp = this.Input.Start;
            maxTimestamp = this.Input.Start;

			foreach (InputValue iv in Values(c))
			{
				count++;
				double value = Convert.ToDouble(iv.Value);
				if (currentIV == null)
				{
					minValue = value;
					maxValue = value;
					minTimestamp = iv.TimeStamp;
					maxTimestamp = iv.TimeStamp;
				}
				else if (value < minValue)
				{
					minValue = value;
					minTimestamp = iv.TimeStamp;
				}
				else if (value > maxValue)
				{
					maxValue = value;
					maxTimestamp = iv.TimeStamp;
				}
				currentIV = iv;
			}
		}

		/// <summary>
		/// Counts every value yielded by Values, so border values are included when the
		/// configuration asks for them.
		/// </summary>
		private int CalculateCount(StatisticsFunctionBlock.CalculationConfiguration c)
		{
			int count = 0;
			foreach (InputValue iv in Values(c))
			{
				count++;
			}
			return count;
		}

		/// <summary>
		/// Returns null when nothing is yielded, so callers can substitute DefaultValue rather than
		/// report a sum of 0.
		/// </summary>
		private double? CalculateSum(StatisticsFunctionBlock.CalculationConfiguration c, out int count)
		{
			count = 0;
			double sum = 0;
			foreach (InputValue iv in Values(c))
			{
				double value = Convert.ToDouble(iv.Value);
				sum += value;
				count++;
			}
			if (count == 0) return null;
			return sum;
		}
		/// <summary>
		/// Sample variance from running sums of the values less the first one, divided by count-1;
		/// the shift leaves the variance as it is but keeps large values such as 100000000.1 from
		/// cancelling out. For 1, 2, 3: shifted 0, 1, 2, sum2x=5, sumx=3, (5 - 9/3)/2 = 1. Fewer
		/// than two values gives null, so the fallback is used.
		/// </summary>
		private double? CalculateVariance(StatisticsFunctionBlock.CalculationConfiguration c)
		{
			double? result = null;

			double sumx = 0;
			double sum2x = 0;
			int count = 0;
			double shift = 0;

			foreach (InputValue iv in Values(c))
			{
				double value = Convert.ToDouble(iv.Value);
				if (count == 0) shift = value;
				value -= shift;
				sum2x += value*value;
				sumx += value;
				count++;
			}
			if (count >= 2)
			{
				result = ((sum2x) - (sumx*sumx/count))/(count-1);
			}
			return result;
		}

		/// <summary>
		/// Treats the values as a step function: each value holds until the next timestamp, and the
		/// last value holds until Input.End, with gaps measured by Input.QueueTimeSpan. Example: 2
		/// at the start and 6 five seconds later, in a ten-second window with spans of 5 s each,
		/// gives 2×5 + 6×5 = 40; the weighted average is then 4.
		/// </summary>
		private double? CalculateIntegralOverSeconds(StatisticsFunctionBlock.CalculationConfiguration c)
		{
			int count = 0;
			double integral = 0;

			InputValue previousIV = null;

			foreach (InputValue currentIV in Values(c))
			{
				count++;
				if (previousIV != null)
				{
					double v = Convert.ToDouble(previousIV.Value);
					double seconds = this.Input.QueueTimeSpan(previousIV.TimeStamp, currentIV.TimeStamp).TotalSeconds;
					integral += (v * seconds);
				}
				previousIV = currentIV;
			}
			// Extends the last value to the window end; without this step, the time after the
			// final sample would not count.
			if (previousIV != null)
			{
				double v = Convert.ToDouble(previousIV.Value);
				double seconds = this.Input.QueueTimeSpan(previousIV.TimeStamp, this.Input.End).TotalSeconds;
				integral += (v*seconds);
			}
			if (count == 0) return null;
			return integral;
		}

		/// <summary>
		/// Returns v2 itself when it sits exactly on the border. Otherwise, when synthesis is on,
		/// v1 lies before the border and v2 is absent or after it, it returns a copy of v1's value
		/// at the border, flagged Synthetic. In any other case it returns null. Example: Start at
		/// 10:00, v1 at 09:55 and v2 at 10:03 gives v1's value stamped 10:00.
		/// </summary>
		private InputValue GetBorderValue(InputValue v1, InputValue v2, DateTime border, bool synthetic)
		{
			InputValue result = null;
			if ((v2 != null) && (v2.TimeStamp == border))
			{
				result = v2;
			}
			else if (synthetic && (v1 != null) && (v1.TimeStamp < border))
			{
				if ((v2 == null) || (v2.TimeStamp > border))
				{
					result = new InputValue(v1.Value, border, v1.TagState | TagState.Synthetic);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Values inside the window are yielded only when strictly between Start and End, so a
		/// value exactly on a border appears only through the border checks. For each element, the
		/// order is: left border, inner value, right border.
		/// </summary>
		IEnumerable<InputValue> Values(StatisticsFunctionBlock.CalculationConfiguration c)
		{
			InputValue previousIV = null;
			foreach (InputValue iv in this.Input.Values)
			{
				if ((c.ProcessingType & ProcessingType.WithLeftBorderValues) != 0)
				{
					InputValue border = this.GetBorderValue(previousIV, iv, this.Input.Start, c.GenerateBorderValues);
					if (border != null)
					{
						yield return border;
					}
				}
				if ((iv.TimeStamp > Input.Start) && (iv.TimeStamp < Input.End))
				{
					yield return iv;
				}
				if ((c.ProcessingType & ProcessingType.WithRightBorderValues) != 0)
				{
					InputValue border = this.GetBorderValue(previousIV, iv, this.Input.End, c.GenerateBorderValues);
					if (border != null)
					{
						yield return border;
					}
				}
				previousIV = iv;
			}
			// Calls with v2 null cover the case where the last value lies before a border, for
			// example when every value precedes End.
			if ((c.ProcessingType & ProcessingType.WithLeftBorderValues) != 0)
			{
				InputValue border = this.GetBorderValue(previousIV, null, this.Input.Start, c.GenerateBorderValues);
				if (border != null)
				{
					yield return border;
				}
			}
			if ((c.ProcessingType & ProcessingType.WithRightBorderValues) != 0)
			{
				InputValue border = this.GetBorderValue(previousIV, null, this.Input.End, c.GenerateBorderValues);
				if (border != null)
				{
					yield return border;
				}
			}
		}

		#region IFunctionBlockConfiguration Members

		/// <summary>
		/// Setting this property replaces the whole configuration through Parse, so assigning an
		/// empty string re-enables every calculation.
		/// </summary>
		public string Configuration	
		{
			get
			{
				return this._Configuration.ToString();
			}
			set
			{
				this._Configuration = ConfigurationClass.Parse(value);
			}
		}
		public bool ShowConfiguration(IWin32Window hwndParent)
		{
			bool result = false;
			// The dialog edits a copy made by a round trip through the string form, so Cancel
			// leaves the block's configuration untouched; on OK the dialog's object is adopted and
			// true is returned.
			using (StatisticsFunctionBlockConfiguration dlg = new StatisticsFunctionBlockConfiguration())
			{
				dlg.Configuration = ConfigurationClass.Parse(this._Configuration.ToString());
				if (dlg.ShowDialog(hwndParent) == DialogResult.OK)
				{
					this._Configuration = dlg.Configuration;
					result = true;
				}
			}
			return result;
		}
		#endregion

		#region IFunctionBlockDynamicPins Members

		/// <summary>
		/// Pin IDs match the output field names; any other ID, including the input pin, is reported
		/// as enabled.
		/// </summary>
		public bool IsPinEnabled(string pinID)
		{
			switch (pinID)
			{
				case "N": return this._Configuration.NCalculation.Enabled;
				case "Min": return this._Configuration.MinCalculation.Enabled;
				case "Max": return this._Configuration.MaxCalculation.Enabled;
				case "Range": return this._Configuration.RangeCalculation.Enabled;
				case "Sum": return this._Configuration.SumCalculation.Enabled;
				case "Average": return this._Configuration.AvgCalculation.Enabled;
				case "StdDev": return this._Configuration.StdDevCalculation.Enabled;
				case "Variance": return this._Configuration.VarianceCalculation.Enabled;
				case "Integral": return this._Configuration.IntegralCalculation.Enabled;
				default: return true;
			}
		}

		#endregion
	}
}
