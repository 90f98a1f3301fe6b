/*
 * Reads values back from a line-oriented text state whose first line must be "Version=<n>". Each
 * Read method consumes the next line, or two lines for a DateTime. The stream holds no names or
 * type tags, so callers must read in exactly the order the values were written. Numbers are parsed
 * with the invariant culture, and strings have their backslash escapes resolved.
 */
using System;
using System.Text;
using System.IO;
using CultureInfo = System.Globalization.CultureInfo;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools
{
    public class StateReader : IDisposable
    {
        string _State;
        StringReader _Reader;
        /// <summary>
        /// Format version from the header, so callers can choose how to read the rest.
        /// </summary>
        public readonly int Version;

        public StateReader(string state)
        {
            _State = state;
            _Reader = new StringReader(_State);
            // An empty state gives a null first line, so StartsWith throws a
            // NullReferenceException before the version check.
            string versionHeader = _Reader.ReadLine();
            if (!versionHeader.StartsWith("Version="))
                throw new ArgumentException("State does not contain a version header");
            // "Version=3" splits into two parts; "Version=3=4" gives three parts and is rejected.
            string[] headerParts = versionHeader.Split('=');
            if (headerParts.Length != 2)
                throw new ArgumentException("Version header has invalid format");
            Version = int.Parse(headerParts[1], CultureInfo.InvariantCulture);
        }

        public double ReadDouble()
        {
            // Reading past the end gives a null line, which makes Parse throw; the same holds for
            // the other numeric readers.
            string s = _Reader.ReadLine();
            return double.Parse(s, CultureInfo.InvariantCulture);
        }

        public int ReadInt32()
        {
            string s = _Reader.ReadLine();
            return int.Parse(s, CultureInfo.InvariantCulture);
        }

        public uint ReadUInt32()
        {
            string s = _Reader.ReadLine();
            return uint.Parse(s, CultureInfo.InvariantCulture);
        }

        public long ReadInt64()
        {
            string s = _Reader.ReadLine();
            return long.Parse(s, CultureInfo.InvariantCulture);
        }

        public ulong ReadUInt64()
        {
            string s = _Reader.ReadLine();
            return ulong.Parse(s, CultureInfo.InvariantCulture);
        }

        public bool ReadBool()
        {
            string s = _Reader.ReadLine();
            // Only the exact text "1" is true; "0", "true" or anything else reads as false.
            return s == "1";
        }

        public string ReadString()
        {
            string s = _Reader.ReadLine();
            return Unescape(s);
        }

        public DateTime ReadDateTime()
        {
            string s = _Reader.ReadLine();
            // The first line names the kind, for example "Utc", and the second line holds the
            // timestamp text.
            DateTimeKind kind = (DateTimeKind)Enum.Parse(typeof(DateTimeKind), s);
            s = _Reader.ReadLine();
            DateTime res = DateTime.Parse(s, CultureInfo.InvariantCulture);
            // Local and Utc are forced onto the parsed value by conversion, and Unspecified keeps
            // the value as parsed. ToUniversalTime treats an Unspecified parse result as local
            // time.
            switch (kind)
            {
                case DateTimeKind.Local:
                    res = res.ToLocalTime();
                    break;
                case DateTimeKind.Utc:
                    res = res.ToUniversalTime();
                    break;
            }
            return res;
        }

        /// <summary>
        /// Turns \n, \r, \t and \\ into their characters, so the text a\tb becomes a, a tab, then
        /// b. Any other escape throws, and a single trailing backslash is dropped because nothing
        /// follows it.
        /// </summary>
        string Unescape(string s)
        {
            StringBuilder sb = new StringBuilder();
            char? previous = null;
            foreach (char ch in s)
            {
                if (previous == '\\')
                {
                    switch (ch)
                    {
                        case 'n':
                            sb.Append('\n');
                            break;
                        case 'r':
                            sb.Append('\r');
                            break;
                        case 't':
                            sb.Append('\t');
                            break;
                        case '\\':
                            sb.Append('\\');
                            break;
                        default:
                            throw new ArgumentException(String.Format("Unexpected escape sequence {0}{1}", previous, ch));
                    }
                    previous = null;
                }
                else
                {
                    if (ch == '\\') previous = ch;
                    else sb.Append(ch);
                }
            }
            return sb.ToString();
        }

        #region IDisposable Implementierung

        /// <summary>
        /// A second call does nothing because the reader is nulled after disposal.
        /// </summary>
        public void Dispose()
        {
            if (_Reader != null)
            {
                _Reader.Dispose();
                _Reader = null;
            }
        }

        #endregion
    }
}
