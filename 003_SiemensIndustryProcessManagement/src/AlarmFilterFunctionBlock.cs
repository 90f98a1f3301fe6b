/*
 * Passes on only the alarms that match a stored filter configuration. Execute sends each input
 * alarm through ConfigurationClass.IsMatch. IsMatch checks station ID and number ranges, an
 * instance wildcard, a list of allowed states and per-text-block exclusion patterns. The
 * configuration is kept as a string: ToString writes the fields in a fixed order, and Load reads
 * them back in that same order, with an empty string giving the defaults. The settings dialog
 * edits a copy, which replaces the live configuration only when confirmed.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;

using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;
using Siemens.Industry.ProcessManagement.SharedCode.Common;


#endregion



namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks {
    #region AlarmFilterFunctionBlock

    [FunctionBlock(Name = "Alarm Filter"), Category("Alarms")]
    public class AlarmFilterFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration {


        #region ConfigurationClass

        /// <summary>
        /// Holds a wildcard pattern together with its compiled regex. The pattern text is kept so
        /// that it can be serialized again.
        /// </summary>
        public class WildcardParser {
            public readonly string Pattern;
            private Regex _Regex;


            /// <summary>
            /// The pattern is compiled once here, so each later IsMatch call reuses the same Regex.
            /// </summary>
            public WildcardParser(string pattern) {
                Pattern = pattern;
                this._Regex = WildcardMatching.CompilePattern(pattern, true);
            }




            public bool IsMatch(string input) {
                return _Regex.IsMatch(input);
            }

        }



        public class ConfigurationClass {

            #region Defaults


            public ConfigurationClass() {

            }



            /// <summary>
            /// Accepts every station, number and instance, the states Out, In and
            /// Ack, and no text-block exclusions.
            /// </summary>
            public void SetDefault() {


                StationIdParser.Parse("*", CultureInfo.InvariantCulture);
                NumberParser.Parse("*", CultureInfo.InvariantCulture);
                InstanceParser = new WildcardParser("*");
                AlarmStates = new List<AlarmState>(new AlarmState[] {AlarmState.Out, AlarmState.In, AlarmState.Ack});
                // With Blocks left empty, the text-block loop in IsMatch can never reject an
                // alarm.
                Blocks = new Dictionary<string, WildcardParser>();
            }



            #endregion

            #region Filter

            public RangeParser StationIdParser = new RangeParser();
            public RangeParser NumberParser = new RangeParser();
            public WildcardParser InstanceParser = new WildcardParser("");
            public List<AlarmState> AlarmStates = new List<AlarmState>();
            public Dictionary<string, WildcardParser> Blocks = new Dictionary<string, WildcardParser>();





            #endregion




            /// <summary>
            /// Every criterion must pass, and the first one that fails returns false. Text blocks
            /// work the other way round: they exclude alarms rather than admit them.
            /// </summary>
            public bool IsMatch(Alarm alarm) {

                if (!StationIdParser.Match(alarm.StationId))
                    return false;

                if (!NumberParser.Match(alarm.Number))
                    return false;

                if (!this.InstanceParser.IsMatch(alarm.Instance))
                    return false;

                if (!AlarmStates.Contains(alarm.State))
                    return false;

                // A text block rejects the alarm only when its name is a key in Blocks and its
                // value matches that key's pattern. Text blocks with other names are ignored. For
                // example, Blocks {"Area": "Tank*"} rejects an alarm whose Area is "Tank3" but
                // keeps one whose Area is "Pump1".
                foreach (var tb in alarm.TextBlocks) {
                    if (Blocks.ContainsKey(tb.Name) && Blocks[tb.Name].IsMatch(tb.Value))
                        return false;
                }

                return true;
            }




            /// <summary>
            /// Fields are written in the exact order Load reads them, and each list is preceded by
            /// its count. Changing one method without the other breaks stored configurations.
            /// </summary>
            public override string ToString() {


                var writer = new StateWriter(1);

                RangeParserHelper.Serialize(writer, StationIdParser);
                RangeParserHelper.Serialize(writer, NumberParser);

                writer.WriteString(InstanceParser.Pattern);

                writer.WriteInt32(AlarmStates.Count);
                foreach (var item in AlarmStates) writer.WriteInt32((int)item);

                writer.WriteInt32(Blocks.Count);
                foreach (var item in Blocks) {
                    writer.WriteString(item.Key);
                    writer.WriteString(item.Value.Pattern);
                }



                return writer.ToString();
            }



            /// <summary>
            /// A null or empty string yields the defaults. Otherwise the lists start empty because
            /// of the field initializers, and they are filled only with the stored entries.
            /// </summary>
            public static ConfigurationClass Load(string configuration) {
                var result = new ConfigurationClass();
                if (string.IsNullOrEmpty(configuration)) {
                    result.SetDefault();
                    return result;
                }

                var reader = new StateReader(configuration);

                result.StationIdParser = RangeParserHelper.Deserialize(reader);
                result.NumberParser = RangeParserHelper.Deserialize(reader);
                result.InstanceParser = new WildcardParser(reader.ReadString());

                var numberOfItems = reader.ReadInt32();
                for (var i = 0; i < numberOfItems; ++i)
                    result.AlarmStates.Add((AlarmState)reader.ReadInt32());

                numberOfItems = reader.ReadInt32();
                for (var i = 0; i < numberOfItems; ++i)
                    result.Blocks.Add(reader.ReadString(), new WildcardParser(reader.ReadString()));
                
                return result;


            }

        }


        #endregion


        #region Ports

        [InputPin(InputType.Alarms, TagUsage.None)]
        public InputAlarms Input;

        [OutputPin(OutputType.Alarms)]
        public OutputAlarms Output;

        #endregion


        #region Ctor

        /// <summary>
        /// The field initializer has already created _Configuration before this body runs, so
        /// SetDefault has an instance to fill.
        /// </summary>
        public AlarmFilterFunctionBlock() {
            _Configuration.SetDefault();
        }



        #endregion

        #region Execute

        public void Execute() {

            // Output is cleared first, so an unconnected input produces no output instead of the
            // previous result.
            Output = null;
            if (Input == null)
                return;

            var list = new List<Alarm>();

            foreach (var alarm in Input.Items) {
                if (_Configuration.IsMatch(alarm))
                    list.Add(alarm);
            }

            // Matching alarms keep their input order. The input's start and end are carried over
            // unchanged.
            Output = new OutputAlarms(Input, Input.Start, Input.End, list.ToArray());
            
        }

        #endregion


        #region IFunctionBlock

        public Icon Icon {
            get { return Resources.AlarmFilter; }
        }

        #endregion

        #region IFunctionBlockConfiguration

        public string Configuration {
            get { return _Configuration.ToString(); }
            // Setting the property to an empty or null string restores the defaults through Load.
            set { _Configuration = ConfigurationClass.Load(value); }
        }



        public bool ShowConfiguration(IWin32Window hwndParent) {

            using (var dlg = new AlarmFilterFunctionBlockConfigurationDlg()) {
                // The ToString/Load round trip gives the dialog its own copy, so cancelling leaves
                // _Configuration untouched.
                dlg.Configuration = ConfigurationClass.Load(_Configuration.ToString());
                if (dlg.ShowDialog(hwndParent) == DialogResult.OK) {
                    _Configuration = dlg.Configuration;
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Privates
        private ConfigurationClass _Configuration = new ConfigurationClass();
        #endregion




    }

    #endregion


}
