/*
 * Computes a time-weighted average of a queue of timestamped values over the queue's window. Each
 * value counts for the time until the next value's timestamp, and the last one counts until the
 * window end. Each duration is divided by the whole window length. An empty queue gives NaN, and a
 * single value is returned as it is.
 */
#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

#endregion



namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks {
    #region AverageFunctionBlock

    [FunctionBlock(Name = "Average"), Category("Queue")]
    public class AverageFunctionBlock : IFunctionBlock {
        #region IFunctionBlock Members

        [InputPin(InputType.Queue, TagUsage.None)]
        public InputQueue Input;

        [OutputPin(ScadaType.Double)]
        public OutputValue Result;



        public void Execute() {
            if (Input == null)
                return; // eg. not connected

            double v = 0d;
            if (Input.Values.Length == 0) {
                v = Double.NaN;
            } else if (Input.Values.Length == 1) {
                v = Convert.ToDouble(Input.Values[0].Value);
            } else {
                // Every weight divides by this span. A zero-length window turns each term into a
                // division by zero, which for doubles gives NaN or infinity rather than an
                // exception.
                TimeSpan timespan = this.Input.End - this.Input.Start;

                InputValue lastValue = null;
                foreach (var item in Input.Values) {

                    if (lastValue != null) {
                        var lastTimeSpan = this.Input.QueueTimeSpan(lastValue.TimeStamp, item.TimeStamp);

                        // For example, take a window from 0 s to 10 s with value 2 at 0 s and
                        // value 4 at 5 s, assuming QueueTimeSpan gives the plain difference. This
                        // step adds 2 * 5000 / 10000 = 1, and the tail step adds 4 * 5000 / 10000
                        // = 2, for an average of 3.
                        v += Convert.ToDouble(lastValue.Value)*lastTimeSpan.TotalMilliseconds/timespan.TotalMilliseconds;
                    }

                    lastValue = item;
                }

                if (lastValue != null) {
                    // The last value is held until the window end. Time before the first value's
                    // timestamp is not counted, so that part of the window adds nothing to the
                    // sum.
                    var toEnd = this.Input.QueueTimeSpan(lastValue.TimeStamp, this.Input.End);

                    v += Convert.ToDouble(lastValue.Value)*toEnd.TotalMilliseconds/timespan.TotalMilliseconds;
                }

            }
            
            Result = new OutputValue(v);

        }



        #endregion

        #region Ctor

        public AverageFunctionBlock() {

        }
        #endregion


        #region IFunctionBlock Members

        public Icon Icon {
            get { return Resources.Avg; }
        }

        #endregion
    }

    #endregion


}
