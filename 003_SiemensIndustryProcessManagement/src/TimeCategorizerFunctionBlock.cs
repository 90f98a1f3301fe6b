/*
 * Splits the time covered by a queue of timestamped numeric values into up to five value-range
 * categories and reports the seconds spent in each, plus the seconds outside every used range and
 * the overall total. A nested configuration class holds the five categories, each with a used flag
 * and a range parser, and converts them to and from the text that the Configuration property and
 * the dialog exchange. Execute walks the queue as consecutive segments, asks the configuration for
 * the first category matching each segment's value, and adds that segment's duration there. The
 * category output pins are enabled only for used categories.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;
using System.Globalization;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
	[Category("Queue")]
	[FunctionBlock(Name = "Time Categorizer (Value Range)")]
	public class TimeCategorizerFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration, IFunctionBlockDynamicPins
	{
		/// <summary>
		/// Fixes the category array length; the switch in Execute and IsPinEnabled map indexes 0 to
		/// 4 onto Category_1 to Category_5.
		/// </summary>
		private const int NumOutputs = 5;

		[InputPin(InputType.Queue, TagUsage.Number)]
		public InputQueue Input;

		/// <summary>
		/// A value falls into this slot only when Used is true and RangeParser matches it.
		/// </summary>
		public class Category
		{
			public RangeParser RangeParser = new RangeParser();
			public bool Used;
		}

		public class ConfigurationClass
		{
			/// <summary>
			/// Always five slots; Reset replaces each one with a new unused Category whose parser
			/// is empty.
			/// </summary>
			private Category[] _Categories = new Category[NumOutputs];

			public ConfigurationClass()
			{
				Reset();
			}

			public ConfigurationClass(string value)
			{
				Reset();
				FromString(value);
			}

			public void Reset()
			{
				for (int c = 0; c < _Categories.Length; c++)
				{
					this._Categories[c] = new Category();
				}
			}

			/// <summary>
			/// Enables only the first category, with one range from 10 to 20, the same range shape
			/// the older text format builds.
			/// </summary>
			public void SetDefault()
			{
				Reset();
				this._Categories[0].Used = true;
				this._Categories[0].RangeParser.Items.Add(new RangeParser.Range(10, false, RangeParser.Operation.Range, 20, false));
			}

			public override string ToString()
			{
				// Each category writes a label, its used flag, then its serialized parser;
				// FromString reads them back in that order and discards the label.
				StateWriter writer = new StateWriter(1);

				for (int i = 0; i < _Categories.Length; i++)
				{
					Category cat = _Categories[i];
					writer.WriteString(string.Format("Range {0}:", i));
					writer.WriteBool(cat.Used);
					RangeParserHelper.Serialize(writer, cat.RangeParser);
				}

				return writer.ToString();
			}

			public void FromString(string txt)
			{
				Reset();
				if (string.IsNullOrEmpty(txt))
                {
                    return;
                }
                // Text with both '|' and ';' is read as ';'-separated segments of at least three
                // '|'-separated fields: "on" in the first marks the category used, and the next
                // two are invariant-culture bounds. For example, "on|10|20;off|0|5" gives a used
                // 10 to 20 category and an unused 0 to 5 one. Segments past the fifth are ignored,
                // missing ones stay reset, and a segment with fewer than three fields makes the
                // indexing throw.
                if (txt.Contains("|") && txt.Contains(";"))
				{
                    // Old delimiter style
                    string[] vals = txt.Split(';');

					for (int i = 0; i < Math.Min(_Categories.Length, vals.Length); i++)
					{
						string[] fields = vals[i].Split('|');
						_Categories[i].Used = fields[0] == "on";
						_Categories[i].RangeParser.Items.Add(new RangeParser.Range(double.Parse(fields[1], NumberFormatInfo.InvariantInfo), false, RangeParser.Operation.Range, double.Parse(fields[2], NumberFormatInfo.InvariantInfo), false));
					}
				}
				else
				{
                    StateReader reader = new StateReader(txt);
                    for (int i = 0; i < _Categories.Length; i++)
                    {
                        reader.ReadString();
                        _Categories[i].Used = reader.ReadBool();
                        _Categories[i].RangeParser = RangeParserHelper.Deserialize(reader);
                    }
                }
			}

			/// <summary>
			/// Returns the first used matching category, so overlapping ranges resolve to the lower
			/// index: with 10 to 20 and 15 to 30 both used, 17 gives 0. Returns -1 when nothing
			/// matches.
			/// </summary>
			public int CategoryIndex(double currVal)
			{
				int result = -1;

				for (int i = 0; i < _Categories.Length; i++)
				{
					if (_Categories[i].Used && _Categories[i].RangeParser.Match(currVal))
					{
						result = i;
						break;
					}
				}

				return result;
			}

            public Category[] Categories
            {
                get { return _Categories; }
            }
		}

		/// <summary>
		/// Holds the whole configuration; the Configuration setter replaces it, while the dialog
		/// edits it in place.
		/// </summary>
		private ConfigurationClass _Categories = new ConfigurationClass();

		[OutputPin(ScadaType.Double)]
		public OutputValue Category_1 = new OutputValue(0);

		[OutputPin(ScadaType.Double)]
		public OutputValue Category_2 = new OutputValue(0);

		[OutputPin(ScadaType.Double)]
		public OutputValue Category_3 = new OutputValue(0);

		[OutputPin(ScadaType.Double)]
		public OutputValue Category_4 = new OutputValue(0);

		[OutputPin(ScadaType.Double)]
		public OutputValue Category_5 = new OutputValue(0);

		[OutputPin(ScadaType.Double)]
		public OutputValue Other = new OutputValue(0);

		[OutputPin(ScadaType.Double)]
		public OutputValue Total = new OutputValue(0);

		public TimeCategorizerFunctionBlock()
		{
			_Categories.SetDefault();
		}

			public void Execute()
			{
				// With no input queue, the outputs keep their previous values instead of being
				// zeroed.
				bool missingInput = this.Input == null;

				if (missingInput)
				{
					return;
				}

				// Zeroing first means an empty queue yields 0 on every output.
				Category_1 = new OutputValue(0);
				Category_2 = new OutputValue(0);
				Category_3 = new OutputValue(0);
				Category_4 = new OutputValue(0);
				Category_5 = new OutputValue(0);
				Total = new OutputValue(0);
				Other = new OutputValue(0);

				TimeSpan[] durations = new TimeSpan[_Categories.Categories.Length];
				TimeSpan otherDuration = new TimeSpan();
				TimeSpan totalDuration = new TimeSpan();

				if (this.Input.Values.Length > 0)
				{
					// Each value holds until the next timestamp, and the first value also covers
					// Start up to its own timestamp. For example, with Start 0 s, values 12 at 10
					// s and 25 at 40 s, and End 60 s, the segments are 0 to 10 and 10 to 40 with
					// 12, then 40 to 60 with 25.
					for (int i = -1; i < this.Input.Values.Length; i++)
					{
						DateTime start;
						DateTime end;
						double currVal;
						if (i == -1)
						{
							start = this.Input.Start;
							end = this.Input.Values[0].TimeStamp;
							currVal = Convert.ToDouble(this.Input.Values[0].Value);
						}
						else if (i == this.Input.Values.Length -1)
						{
							start = this.Input.Values[i].TimeStamp;
							end = this.Input.End;
							currVal = Convert.ToDouble(this.Input.Values[i].Value);
						}
						else
						{
							start = this.Input.Values[i].TimeStamp;
							end = this.Input.Values[i + 1].TimeStamp;
							currVal = Convert.ToDouble(this.Input.Values[i].Value);
						}

						TimeSpan diff = this.Input.QueueTimeSpan(start, end);
						int catIdx = _Categories.CategoryIndex(currVal);
						// Every segment adds to the total, so Total equals the five category sums
						// plus Other.
						totalDuration += diff;
						if (catIdx < 0)
						{
							otherDuration += diff;
						}
						else
						{
							durations[catIdx] += diff;
						}
					}
				}

				for (int i = 0; i < durations.Length; i++)
				{
					switch (i)
					{
						case 0:
							Category_1 = new OutputValue(durations[i].TotalSeconds);
							break;
						case 1:
							Category_2 = new OutputValue(durations[i].TotalSeconds);
							break;
						case 2:
							Category_3 = new OutputValue(durations[i].TotalSeconds);
							break;
						case 3:
							Category_4 = new OutputValue(durations[i].TotalSeconds);
							break;
						case 4:
							Category_5 = new OutputValue(durations[i].TotalSeconds);
							break;
					}
				}

				Total = new OutputValue(totalDuration.TotalSeconds);
				Other = new OutputValue(otherDuration.TotalSeconds);
			}

		#region IFunctionBlock Members

		public Icon Icon
		{
			get { return Resources.TimeCategorizer; }
		}

		public string Configuration
		{
			get
			{
				return _Categories.ToString();
			}
			set
			{
				// Empty or null text leaves all five categories unused rather than restoring the
				// defaults.
				this._Categories = new ConfigurationClass(value);
			}
		}

		#endregion

		#region IFunctionBlockConfiguration Members

		public bool ShowConfiguration(IWin32Window hwndParent)
		{
			bool result = false;
			using TimeCategorizerConfigurationDlg dlg = new TimeCategorizerConfigurationDlg();
			// Only on OK is the edited text parsed back; cancelling leaves the configuration
			// unchanged.
			dlg.Configuration = _Categories.ToString();
			if (dlg.ShowDialog(hwndParent) == DialogResult.OK)
			{
				_Categories.FromString(dlg.Configuration);
				result = true;
			}

			return result;
		}

		#endregion

		#region IFunctionBlockDynamicPins

		/// <summary>
		/// Only the five category pins depend on the configuration; every other pin id reports
		/// enabled.
		/// </summary>
		public bool IsPinEnabled(string pinID)
		{
			switch (pinID)
			{
				case "Category_1":
					return _Categories.Categories[0].Used;
				case "Category_2":
					return _Categories.Categories[1].Used;
				case "Category_3":
					return _Categories.Categories[2].Used;
				case "Category_4":
					return _Categories.Categories[3].Used;
				case "Category_5":
					return _Categories.Categories[4].Used;
			}

			return true;
		}

		#endregion
	}

}
