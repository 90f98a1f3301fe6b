/*
 * Holds the settings for cutting quality data into time batches and converts them to and from a
 * line-based text form. Serialize writes a "Version=3" header and then one name=value line per
 * setting, with each month and day name on its own indexed line. Deserialize checks the header and
 * assigns fields from each later line. Keys absent from the text leave their fields unchanged, so
 * reading into a new instance keeps the defaults declared here for anything missing.
 */
namespace Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks
{
    using System;
    using System.Text;

    using System.Windows.Forms;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Settings for cutting quality data into time batches, stored as versioned key=value lines.
    /// Instances are copied with Clone, which copies the name arrays too.
    /// </summary>
    public class TimeBatchConfiguration : ICloneable
    {
        public TimeBatchInterval Interval = TimeBatchInterval.Day;
        public bool UseUtc = false;
        public int Offset = 0;

        public string BatchNamePattern = "Batch-@yyyy@-@MM@-@dd@";
        public string JobNamePattern = "Job-Week-@ww@";
        public int MaxWaitSeconds = 0;
        /// <summary>
        /// Deserialize writes MonthName0 to MonthName11 into this existing array by index, so its
        /// length when reading decides which of those lines can be stored.
        /// </summary>
        public string[] MonthNames = PmqNameFormatter.GetDefaultMonthNames (System.Globalization.CultureInfo.CurrentCulture);
        public string[] DayNames = PmqNameFormatter.GetDefaultDayNames (System.Globalization.CultureInfo.CurrentCulture);

        /// <summary>
        /// Only Version3 is written. All three headers are accepted when reading, and the lines
        /// after them are parsed the same way whatever the version.
        /// </summary>
        const string Version1 = "Version=1";
        const string Version2 = "Version=2";
        const string Version3 = "Version=3";
        public void Deserialize (string text)
        {
            using (System.IO.StringReader reader = new System.IO.StringReader (text))
            {
                string line = reader.ReadLine ();
                // Empty text makes ReadLine return null, which matches no header, so it ends in
                // this FormatException too.
                if (line != Version1 && line != Version2 && line != Version3)
                {
                    throw new System.FormatException ("Configuration Data's version is not supported");
                }
                while ( (line = reader.ReadLine ()) != null)
                {
                    int equalSignIndex = line.IndexOf ('=');
                    // Lines without '=' are skipped, blank lines included.
                    if (equalSignIndex == -1)
                    {
                        continue;
                    }
                    // The split is at the first '=', so the value may itself contain '='. For
                    // example, "BatchNamePattern=a=b" gives the name "BatchNamePattern" and the
                    // value "a=b". Names are matched exactly, with case and spaces.
                    string name = line.Substring (0, equalSignIndex);
                    string value = line.Substring (equalSignIndex + 1);
                    switch (name)
                    {
                        case "Interval":
                            // Enum.Parse reads the member name that Serialize writes. It throws
                            // ArgumentException for a name it does not know.
                            this.Interval = (TimeBatchInterval)System.Enum.Parse (typeof (TimeBatchInterval), value);                    
                            break;
                        case "UseUtc":
                            // bool.Parse ignores case, so it reads back the "True" or "False" that
                            // Serialize writes.
                            this.UseUtc = bool.Parse (value);
                            break;
                        case "Offset":
                            // The invariant culture matches the culture Serialize formats with, so
                            // the number reads back the same on any machine.
                            this.Offset = int.Parse (value, System.Globalization.CultureInfo.InvariantCulture);                    
                            break;
                        case "BatchNamePattern": this.BatchNamePattern = value; break;
                        case "JobNamePattern":
                            this.JobNamePattern = value;
                            break;
                        case "MonthName0":
                        case "MonthName1":
                        case "MonthName2":
                        case "MonthName3":
                        case "MonthName4":
                        case "MonthName5":
                        case "MonthName6":
                        case "MonthName7":
                        case "MonthName8":
                        case "MonthName9":
                        case "MonthName10":
                        case "MonthName11":
                            {
                                // The key suffix gives the slot, e.g. "MonthName10" writes
                                // MonthNames[10]. The element is written into the existing array.
                                int index = int.Parse (name.Substring ("MonthName".Length), System.Globalization.CultureInfo.InvariantCulture);
                                this.MonthNames[index] = value;
                            }
                            break;
                        case "DayName0":
                        case "DayName1":
                        case "DayName2":
                        case "DayName3":
                        case "DayName4":
                        case "DayName5":
                        case "DayName6":
                            {
                                // As with months, "DayName6" writes DayNames[6] in place.
                                int index = int.Parse (name.Substring ("DayName".Length), System.Globalization.CultureInfo.InvariantCulture);
                                this.DayNames[index] = value;
                            }
                            break;
                        // A key given more than once keeps the last value, because each line
                        // simply overwrites the field.
                        case "MaxWaitSeconds": this.MaxWaitSeconds = int.Parse (value, System.Globalization.CultureInfo.InvariantCulture); break;
                        default:
                            // Any unknown key stops the read. Fields set from earlier lines stay
                            // changed, so a failed call can leave the instance partly updated.
                            throw new System.FormatException ("Could not deserialize - the input has not the expected format");
                    }
                }
            }
        }

        /// <summary>
        /// Lines come out in a fixed order. Deserialize does not depend on that order, only on the
        /// header coming first.
        /// </summary>
        public string Serialize ()
        {
            System.Text.StringBuilder stringBuilder = new StringBuilder ();
            stringBuilder.AppendLine (Version3);
            // An enum formats as its member name here, which Enum.Parse accepts on the way back.
            stringBuilder.AppendFormat (System.Globalization.CultureInfo.InvariantCulture, "Interval={0}", this.Interval);
            stringBuilder.AppendLine ();
            stringBuilder.AppendFormat (System.Globalization.CultureInfo.InvariantCulture, "UseUtc={0}", this.UseUtc);
            stringBuilder.AppendLine ();
            stringBuilder.AppendFormat (System.Globalization.CultureInfo.InvariantCulture, "Offset={0}", this.Offset);
            stringBuilder.AppendLine ();
            stringBuilder.AppendFormat (System.Globalization.CultureInfo.InvariantCulture, "BatchNamePattern={0}", this.BatchNamePattern);
            stringBuilder.AppendLine ();
            stringBuilder.AppendFormat (System.Globalization.CultureInfo.InvariantCulture, "JobNamePattern={0}", this.JobNamePattern);
            stringBuilder.AppendLine ();
            // One line is written per element, so the array length sets the count. A 13-element
            // array would write MonthName12, which Deserialize rejects as an unknown key.
            for (int index = 0; index < this.MonthNames.Length; ++index)
            {
                stringBuilder.AppendFormat (System.Globalization.CultureInfo.InvariantCulture, "MonthName{0}={1}", index, this.MonthNames[index]);
                stringBuilder.AppendLine ();
            }
            // Likewise, any index above 6 would produce a DayName key that Deserialize does not
            // accept.
            for (int day = 0; day < this.DayNames.Length; ++day)
            {
                stringBuilder.AppendFormat (System.Globalization.CultureInfo.InvariantCulture, "DayName{0}={1}", day, this.DayNames[day]);
                stringBuilder.AppendLine ();
            }
            stringBuilder.AppendFormat (System.Globalization.CultureInfo.InvariantCulture, "MaxWaitSeconds={0}", this.MaxWaitSeconds);
            stringBuilder.AppendLine ();
            return stringBuilder.ToString ();
        }

        /// <summary>
        /// MemberwiseClone copies references, so MonthNames and DayNames are copied on their own.
        /// </summary>
        public TimeBatchConfiguration Clone ()
        {
            TimeBatchConfiguration clone = (TimeBatchConfiguration)this.MemberwiseClone ();
            clone.MonthNames = (string[])this.MonthNames.Clone ();
            clone.DayNames = (string[])this.DayNames.Clone ();
            return clone;
        }

        /// <summary>
        /// The explicit interface version returns the typed Clone, so callers going through
        /// ICloneable also get separate name arrays.
        /// </summary>
        object ICloneable.Clone ()
        {
            return this.Clone ();
        }
    }
}
