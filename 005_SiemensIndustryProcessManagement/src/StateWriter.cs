using System;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools
{
    /// <summary>
    /// Schreibt die Zustandsdaten einer Funktion linear in einen String. Die Reihenfolge der Variablen
    /// im String muss mit der in StateReader übereinstimmen.
    /// In einer Zeile kann jeweils genau eine Zahl, Boolean oder ein String stehen, kein Komma etc.
    /// Zeilenumbrücke in Strings wird automatisch ersetzt.
    /// </summary>
    public class StateWriter
    {
        public readonly int Version;

        private StringBuilder _sb = new StringBuilder();

        /// <param name="version">Die aktuelle Versionsnummer. Ist sinnvoll wegen der Abwärtskompatibilität.</param>
        public StateWriter(int version)
        {
            Version = version;
            // The version line always comes first, before any value written by the Write methods.
            _sb.AppendFormat("Version={0}", Version);
            _sb.AppendLine();
        }

        public void WriteDouble(double n)
        {
            // The invariant culture keeps the decimal point independent of the server culture,
            // e.g. 1.5 is written as "1.5" and not "1,5" under a German culture. "G17" keeps every
            // digit, so ReadDouble gets the same value back.
            _sb.AppendFormat(CultureInfo.InvariantCulture, "{0:G17}", n);
            _sb.AppendLine();
        }

        public void WriteInt32(int n)
        {
            _sb.AppendFormat(CultureInfo.InvariantCulture, "{0}", n);
            _sb.AppendLine();
        }

        public void WriteUInt32(UInt32 n)
        {
            _sb.AppendFormat(CultureInfo.InvariantCulture, "{0}", n);
            _sb.AppendLine();
        }

        public void WriteInt64(long n)
        {
            _sb.AppendFormat(CultureInfo.InvariantCulture, "{0}", n);
            _sb.AppendLine();
        }

        public void WriteUInt64(UInt64 n)
        {
            _sb.AppendFormat(CultureInfo.InvariantCulture, "{0}", n);
            _sb.AppendLine();
        }

        public void WriteBool(bool b)
        {
            // Booleans are stored as 1 or 0, not as True or False.
            _sb.AppendLine(b ? "1" : "0");
        }

        public void WriteString(string s)
        {
            WriteEscaped(s);
            _sb.AppendLine();
        }

        public void WriteDateTime(DateTime dt)
        {
            // A DateTime takes two lines, the Kind first and then the round-trip value, so the
            // reader must consume both in this order.
            _sb.AppendLine(dt.Kind.ToString());
            _sb.AppendLine(dt.ToString("o", CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            return _sb.ToString();
        }

        private void WriteEscaped(string s)
        {
            // s must not be null, because foreach over null throws.
            foreach (char c in s)
            {
                switch (c)
                {
                    case '\r': 
                        _sb.Append("\\r"); 
                        break;
                    case '\n': 
                        _sb.Append("\\n"); 
                        break;
                    case '\t': 
                        _sb.Append("\\t"); 
                        break;
                    // Backslash itself is doubled so the reader can tell an escaped line break
                    // from literal text, e.g. the two characters \n in a string become \\n, while
                    // a real line feed becomes \n.
                    case '\\': 
                        _sb.Append("\\\\"); 
                        break;
                    default:
                        _sb.Append(c); 
                        break;
                }
            }
        }
    }
}
