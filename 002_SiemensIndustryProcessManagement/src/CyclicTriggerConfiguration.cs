/*
 * Holds one on/off setting and turns it into text and back: a version line first, then name=value
 * lines. Serialize writes exactly the text that Deserialize reads back, and Clone gives a copy
 * that can be edited apart from the original.
 */
namespace Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks
{
    using System;
    using System.Text;

    /// <summary>
    /// Settings of the Cyclic Schedule Trigger, stored as versioned key=value lines like
    /// TimeBatchConfiguration.
    /// </summary>
    public class CyclicTriggerConfiguration : ICloneable
    {
        /// <summary>
        /// Stays at its current value when Deserialize meets no WithGliding line.
        /// </summary>
        public bool WithGliding = false;

        const string Version1 = "Version=1";

        public void Deserialize (string text)
        {
            using (System.IO.StringReader reader = new System.IO.StringReader (text))
            {
                string line = reader.ReadLine ();
                // The compare is exact, so an empty text, or a first line with a trailing space,
                // throws.
                if (line != Version1)
                {
                    throw new System.FormatException ("Configuration Data's version is not supported");
                }
                while ( (line = reader.ReadLine ()) != null)
                {
                    int equalSignIndex = line.IndexOf ('=');
                    // Lines without '=' are skipped, blank lines among them.
                    if (equalSignIndex == -1)
                    {
                        continue;
                    }
                    // The split is at the first '='. For example, "WithGliding=True" gives name
                    // "WithGliding" and value "True".
                    string name = line.Substring (0, equalSignIndex);
                    string value = line.Substring (equalSignIndex + 1);
                    switch (name)
                    {
                        case "WithGliding":
                            // bool.Parse ignores case and throws FormatException for any text
                            // other than true or false.
                            this.WithGliding = bool.Parse (value);
                            break;
                        default:
                            // An unknown name aborts the read, but a value already read on an
                            // earlier line stays set on this object.
                            throw new System.FormatException ("Could not deserialize - the input has not the expected format");
                    }
                }
            }
        }

        public string Serialize ()
        {
            System.Text.StringBuilder stringBuilder = new StringBuilder ();
            stringBuilder.AppendLine (Version1);
            // The bool is written as "True" or "False", which bool.Parse reads back.
            stringBuilder.AppendFormat (System.Globalization.CultureInfo.InvariantCulture, "WithGliding={0}", this.WithGliding);
            stringBuilder.AppendLine ();
            return stringBuilder.ToString ();
        }

        public CyclicTriggerConfiguration Clone ()
        {
            // A shallow copy is enough, since the only field is a bool.
            return (CyclicTriggerConfiguration)this.MemberwiseClone ();
        }

        object ICloneable.Clone ()
        {
            return this.Clone ();
        }
    }
}
