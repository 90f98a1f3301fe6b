/*
 * Splits the time spanned by a state queue input among up to five configured categories of state
 * values, plus Other and Total, and outputs each as seconds. ConfigurationClass holds the category
 * table and round-trips it as a string through StateWriter and StateReader. The Configuration
 * property and the dialog both exchange that string. Execute walks the queue as time segments,
 * asks the configuration for each segment's category and sums the durations. IsPinEnabled hides
 * the pin of each unused category.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
	[FunctionBlock(Name = "Time Categorizer (States)")]
	[Category("Queue")]
	class TimeStateCategorizerFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration, IFunctionBlockDynamicPins
	{
		private const int NumOutputs = 5;

		public struct Category
		{
			public List<UInt64> StateValues;
			public bool Used;
		}
		
		public class ConfigurationClass
		{
			/// <summary>
			/// Category is a struct, so writes such as _Categories[i].Used change the array element
			/// in place; copying an element to a local first would change only the copy.
			/// </summary>
			private Category[] _Categories = new Category[NumOutputs];
			
			public ConfigurationClass()
			{
				Reset();
			}
			
			public ConfigurationClass(string value)
			{
				FromString(value);
			}
			
			public void Reset()
			{
				for (int i1 = 0; i1 < _Categories.Length; i1++)
				{
					_Categories[i1].Used = false;
					_Categories[i1].StateValues = new List<UInt64>();
				}
			}
			
			/// <summary>
			/// Marks only the first slot used, so a new block shows just the Category_1 pin. The
			/// constructor calls this; Reset and FromString do not.
			/// </summary>
			public void SetDefault()
			{
				_Categories[0].Used = true;
			}
			
			/// <summary>
			/// Layout: slot count, then for each slot its Used flag, its value count and that many
			/// UInt64 state values; FromString reads them back in the same order.
			/// </summary>
			public override string ToString()
			{
				StateWriter iWriter = new StateWriter(1);
				iWriter.WriteInt32(_Categories.Length);
				foreach(Category iCategory in _Categories)
				{
					iWriter.WriteBool(iCategory.Used);
					iWriter.WriteInt32(iCategory.StateValues.Count);
					foreach(UInt64 iStateValue in iCategory.StateValues)
					{
						iWriter.WriteUInt64(iStateValue);
					}
				}
				return iWriter.ToString();
			}
			
			public void FromString(string txt)
			{
				// Reset first so that slots missing from the string come back unused and empty; a
				// null or empty string leaves every slot unused.
				Reset();
				if (!String.IsNullOrEmpty(txt))
				{
					StateReader iReader = new StateReader(txt);
					int iCategoryCount = iReader.ReadInt32();
					// Only the first NumOutputs stored slots are read; any further slots in the
					// string are ignored.
					for (int i1 = 0; i1 < Math.Min(_Categories.Length, iCategoryCount); i1++)
					{
						_Categories[i1].Used = iReader.ReadBool();
						int iStateValueCount = iReader.ReadInt32();
						for (int i2 = 0; i2 < iStateValueCount; i2++)
						{
							_Categories[i1].StateValues.Add(iReader.ReadUInt64());
						}

					}
				}
			}
			
			/// <summary>
			/// Returns -1 when there is no state model or no used slot matches, and Execute counts
			/// that as Other.
			/// </summary>
			public int CategoryIndex(StateModelDefinition stateModelDefinition, InputStateQueueValue v)
			{
				if (stateModelDefinition == null) return -1;
				int iCat = -1;
				for (int i1 = 0; i1 < _Categories.Length; i1++)
				{
					// The outer loop never stops early, so when a value matches several used slots
					// the highest index wins; a match in slots 0 and 2 returns 2.
					if (_Categories[i1].Used)
					{
						foreach(UInt64 iStateValue in _Categories[i1].StateValues)
						{
							if (stateModelDefinition.IsStateValueActive(v.Value, iStateValue))
							{
								iCat = i1;
								break;
							}
						}
					}
				}
			
				return iCat;
			}

			#region Properties

			/// <summary>
			/// Returns the live array, not a copy.
			/// </summary>
			public Category[] Categories
			{
				get { return _Categories; }
			}

			#endregion
		}

		[InputPin(InputType.StateQueue, TagUsage.State)]
		public InputStateQueue Input;

		private ConfigurationClass _Configuration = new ConfigurationClass();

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

		public TimeStateCategorizerFunctionBlock()
		{
			_Configuration.SetDefault();
		}

		public void Execute()
		{
			if (Input == null) return;

			// Outputs are zeroed before the empty-queue check so an empty queue publishes zeros
			// instead of the previous run's values.
			Category_1 = new OutputValue(0);
			Category_2 = new OutputValue(0);
			Category_3 = new OutputValue(0);
			Category_4 = new OutputValue(0);
			Category_5 = new OutputValue(0);
			Total = new OutputValue(0);
			Other = new OutputValue(0);

			TimeSpan[] iDurations = new TimeSpan[_Configuration.Categories.Length];
			TimeSpan iOther = new TimeSpan();
			TimeSpan iTotal = new TimeSpan();

			if (Input.Values.Length > 0)
			{
				// Index -1 adds a leading segment from Input.Start to the first timestamp, charged
				// to the first value's state; the last index runs to Input.End. Example: Start
				// 10:00, A at 10:05, B at 10:20, End 10:30 gives 10:00–10:05 (A), 10:05–10:20 (A),
				// 10:20–10:30 (B).
				for (int i1 = -1; i1 < Input.Values.Length; i1++)
				{
					DateTime i1Start, i1End;
					InputStateQueueValue i1Value;
					if (i1 == -1)
					{
						i1Start = Input.Start;
						i1End = Input.Values[0].TimeStamp;
						i1Value = Input.Values[0];
					}
					else if (i1 == Input.Values.Length - 1)
					{
						i1Start = Input.Values[i1].TimeStamp;
						i1End = Input.End;
						i1Value = Input.Values[i1];
					}
					else
					{
						i1Start = Input.Values[i1].TimeStamp;
						i1End = Input.Values[i1 + 1].TimeStamp;
						i1Value = Input.Values[i1];
					}
					// Durations come from Input.QueueTimeSpan, not plain subtraction.
					TimeSpan iSpan = Input.QueueTimeSpan(i1Start, i1End);

					int iCat = _Configuration.CategoryIndex(Input.StateModel, i1Value);

					// Total gets every segment, so it equals the category sums plus Other.
					iTotal += iSpan;
					if (iCat < 0) iOther += iSpan;
					else iDurations[iCat] += iSpan;
				}
			}

			for (int i1 = 0; i1 < iDurations.Length; i1++)
			{
				switch (i1)
				{
					case 0:
						Category_1 = new OutputValue(iDurations[i1].TotalSeconds);
						break;
					case 1:
						Category_2 = new OutputValue(iDurations[i1].TotalSeconds);
						break;
					case 2:
						Category_3 = new OutputValue(iDurations[i1].TotalSeconds);
						break;
					case 3:
						Category_4 = new OutputValue(iDurations[i1].TotalSeconds);
						break;
					case 4:
						Category_5 = new OutputValue(iDurations[i1].TotalSeconds);
						break;
				}
			}
			Total = new OutputValue(iTotal.TotalSeconds);
			Other = new OutputValue(iOther.TotalSeconds);
		}

		#region IFunctionBlock Members

		public Icon Icon
		{
			get { return Resources.TimeStateCategorizer; }
		}

		#endregion

		#region IFunctionBlockConfiguration Members

		public string Configuration
		{
			get
			{
				return _Configuration.ToString();
			}
			set
			{
				// The setter builds a fresh configuration without SetDefault, so an empty string
				// leaves no category used.
				_Configuration = new ConfigurationClass(value);
			}
		}

		/// <summary>
		/// The dialog edits a string copy of the configuration. The block changes only when the
		/// dialog closes with OK, and the return value reports whether it did.
		/// </summary>
		public bool ShowConfiguration(IWin32Window hwndParent)
		{
			bool rValue = false;
			using (TimeStateCategorizerConfigurationDlg iDlg = new TimeStateCategorizerConfigurationDlg())
			{
				iDlg.Configuration = _Configuration.ToString();
				iDlg.StateModelDefinition = Input != null ? Input.StateModel : null;
				if (iDlg.ShowDialog(hwndParent) == System.Windows.Forms.DialogResult.OK)
				{
					_Configuration.FromString(iDlg.Configuration);
					rValue = true;
				}
			}
			return rValue;
		}

		#endregion

		#region IFunctionBlockDynamicPins Members

		public bool IsPinEnabled(string pinID)
		{
			switch (pinID)
			{
				case "Category_1":
					return _Configuration.Categories[0].Used;
				case "Category_2":
					return _Configuration.Categories[1].Used;
				case "Category_3":
					return _Configuration.Categories[2].Used;
				case "Category_4":
					return _Configuration.Categories[3].Used;
				case "Category_5":
					return _Configuration.Categories[4].Used;
			}

			// Every other pin, including Other, Total and the input, stays enabled.
			return true;
		}

		#endregion
	}
}
