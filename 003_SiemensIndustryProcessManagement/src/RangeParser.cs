/*
 * Parses a semicolon-separated list of conditions such as "5", "1-10", ">=3", "<>0", "=&0x0F",
 * "&0x80" or "*" into Range objects. It can print them back, and it tests whether a number matches
 * any of them. The outer Parse removes all spaces, then calls Range.Parse repeatedly. Each call
 * advances a shared position index and must stop at a ';' or at the end of the string. Numbers are
 * decimal in the given culture or hex with a "0x" prefix. ToString writes a space after each
 * operator, which Parse strips again, so printed text can be parsed back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;


namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    public class RangeParser
    {
        /// <summary>
        /// Range stores Value1 for every operation except Anything; only Range also uses Value2.
        /// </summary>
        public enum Operation
        {
            Equal,
            Unequal,
            Greater,
            GreaterOrEqual,
            Less,
            LessOrEqual,
            Range,
            AllBitsSet,
            AnyBitSet,
            Anything
        }

        /// <summary>
        /// Immutable condition; the hex flags only control how a value prints back, not how it
        /// matches.
        /// </summary>
        public class Range
        {
            public readonly double Value1;
            public readonly bool Value1Hex;
            public readonly Operation Operation;
            public readonly double Value2;
            public readonly bool Value2Hex;

            public Range(double value1, bool value1Hex, Operation operation, double value2, bool value2Hex)
            {
                this.Value1 = value1;
                this.Value1Hex = value1Hex;
                this.Value2 = value2;
                this.Value2Hex = value2Hex;
                this.Operation = operation;
            }
            /// <summary>
            /// Advances pos past search only when it matches at pos; at or past the end it returns
            /// false without moving.
            /// </summary>
            static bool BeginsWith(string part, ref int pos, string search)
            {
                if (part.Length <= pos) return false;

                if (part.Substring(pos).StartsWith(search))
                {
                    pos = pos + search.Length;

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Tries every prefix from pos to the end of the string and keeps the longest one that
            /// parses. Example: for "12;5" at pos 0 it tries "1", "12", "12;" and "12;5", keeps 12
            /// and advances pos by 2. Because trailing signs are not allowed, "1-10" stops after
            /// "1", leaving the '-' for the range syntax.
            /// </summary>
            static bool ParseDouble(string part, ref int pos, CultureInfo ci, ref double dValue)
            {
                // If pos is already at the end the loop does not run, resp stays 0 and the call
                // fails.
                if (part.Length == 0) return false;

                int resp = 0;
                double rv = 0;

                // Exponent notation is allowed, so large and small values printed as "1E+16"
                // parse again.
                for (int p = 1; p <= part.Length - pos; p++)
                {
                    String number = part.Substring(pos, p);

                    if (Double.TryParse(number, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                        NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, ci, out rv))
                    {
                        dValue = rv;

                        resp = p;
                    }

                }
                if (resp > 0)
                {
                    pos += resp;

                    return true;
                }

                return false;
            }

            /// <summary>
            /// Same longest-prefix scan for hex digits; results are limited to UInt32, so prefixes
            /// that overflow are rejected and the shorter one is kept.
            /// </summary>
            static bool ParseHex(string part, ref int pos, CultureInfo ci, ref double dValue)
            {
                // UInt32 hex parsing takes no "0x" and no sign; the caller has already consumed
                // the prefix. Example: "FF;" keeps "FF" as 255 and advances pos by 2.
                if (part.Length == 0) return false;

                int resp = 0;
                uint rv = 0;

                for (int p = 1; p <= part.Length - pos; p++)
                {
                    String number = part.Substring(pos, p);

                    if (UInt32.TryParse(number, NumberStyles.HexNumber, ci, out rv))
                    {
                        dValue = rv;

                        resp = p;
                    }

                }
                if (resp > 0)
                {
                    pos += resp;

                    return true;
                }

                return false;
            }

            /// <summary>
            /// bHex records which notation was read, so ToString can print the value back the same
            /// way.
            /// </summary>
            static bool ParseNumber(string part, ref int pos, CultureInfo ci, ref double dValue, ref bool bHex)
            {
                if (part.Length == 0) return false;

                if (BeginsWith(part, ref pos, "0x"))
                {
                    bHex = true;

                    return ParseHex(part, ref pos, ci, ref dValue);
                }
                else
                {
                    bHex= false;

                    return ParseDouble(part, ref pos, ci, ref dValue);
                }
            }

            /// <summary>
            /// Accepts the end of the string or a ';' and consumes the ';', so the next Range.Parse
            /// starts at the following condition.
            /// </summary>
            static bool ParseEnd(string part, ref int pos)
            {
                if (part.Length <= pos) return true;
                if (part[pos] == ';')
                {
                    pos++;
                    return true;
                }


                return false;
            }

            static bool IsEnd(string part, int pos)
            {
                if (part.Length <= pos) return true;
                if (part[pos] == ';') return true;

                return false;
            }

            /// <summary>
            /// Reads one condition starting at pos and returns null if none fits. Operator tests
            /// run from longer to shorter tokens ("&lt;&gt;" and "&lt;=" before "&lt;", "&gt;="
            /// before "&gt;", "=&amp;" before "="), because BeginsWith tests prefixes. Without that
            /// order, "&lt;&gt;" would be taken as "&lt;" and then fail on "&gt;".
            /// </summary>
            public static Range Parse(string part, ref int pos, CultureInfo ci)
            {
                // Single No.
                bool bHex1=false;
                bool bHex2 = false;

                double v1Temp = 0;
                double v2Temp = 0;
                // A leading number is tried first, so "-5" reads as Equal -5. For "3-7", ParseEnd
                // fails at '-', the '-' is consumed, 7 is read and a Range of 3 to 7 is returned.
                // The bounds are not reordered, so "7-3" matches no value.
                if ( ParseNumber(part, ref pos, ci, ref v1Temp, ref bHex1) )
                {
                    if ( ParseEnd(part, ref pos) )
                        return new Range(v1Temp, bHex1, Operation.Equal, v2Temp, bHex2);

                    if (BeginsWith(part, ref pos, "-" ))   // Range
                    {
                        if (ParseNumber(part, ref pos, ci, ref v2Temp, ref bHex2) && ParseEnd(part, ref pos))
                             return new Range(v1Temp, bHex1, Operation.Range, v2Temp, bHex2);

                    }
                }
                else if (BeginsWith(part, ref pos, "<>"))
                { // Unequal

                    if (ParseNumber(part, ref pos, ci, ref v1Temp, ref bHex1) && ParseEnd(part, ref pos))
                           return new Range(v1Temp, bHex1, Operation.Unequal, v2Temp, bHex2);

                }
                else if (BeginsWith(part, ref pos, ">="))
                { // Greater or equal

                    if (ParseNumber(part, ref pos, ci, ref v1Temp, ref bHex1) && ParseEnd(part, ref pos))
                           return new Range(v1Temp, bHex1, Operation.GreaterOrEqual, v2Temp, bHex2); 

                }
                else if (BeginsWith(part, ref pos, ">"))
                { // Greater

                    if (ParseNumber(part, ref pos, ci, ref v1Temp, ref bHex1) && ParseEnd(part, ref pos))
                        return new Range(v1Temp, bHex1, Operation.Greater, v2Temp, bHex2); 

                }
                else if (BeginsWith(part, ref pos, "<="))
                { // LowerOrEqual

                    if (ParseNumber(part, ref pos, ci, ref v1Temp, ref bHex1) && ParseEnd(part, ref pos))
                        return new Range(v1Temp, bHex1, Operation.LessOrEqual, v2Temp, bHex2); 

                }
                else if (BeginsWith(part, ref pos, "<"))
                { // Less

                    if (ParseNumber(part, ref pos, ci, ref v1Temp, ref bHex1) && ParseEnd(part, ref pos))
                        return new Range(v1Temp, bHex1, Operation.Less, v2Temp, bHex2); 

                }
                else if (BeginsWith(part, ref pos, "=&"))
                { // AllBitsSet

                    if (ParseNumber(part, ref pos, ci, ref v1Temp, ref bHex1) && ParseEnd(part, ref pos))
                        return new Range(v1Temp, bHex1, Operation.AllBitsSet, v2Temp, bHex2); 

                }
                else if (BeginsWith(part, ref pos, "&"))
                { // AnyBitsSet

                    if (ParseNumber(part, ref pos, ci, ref v1Temp, ref bHex1) && ParseEnd(part, ref pos))
                        return new Range(v1Temp, bHex1, Operation.AnyBitSet, v2Temp, bHex2); 

                }
                else if (BeginsWith(part, ref pos, "="))
                { // Equal

                    if (ParseNumber(part, ref pos, ci, ref v1Temp, ref bHex1) && ParseEnd(part, ref pos))
                        return new Range(v1Temp, bHex1, Operation.Equal, v2Temp, bHex2); 

                } 
                else if (BeginsWith(part, ref pos, "*"))
                { // Anything

                    // "*" takes no number; both values stay 0.
                    if (ParseEnd(part, ref pos))
                        return new Range(v1Temp, bHex1, Operation.Anything, v2Temp, bHex2); 
                }

                return null;
            }

            static void PrintNumber(StringBuilder sb, CultureInfo ci, double dValue, bool bHex)
            {
                if (bHex)
                {
                    // Hex values print with the "0x" prefix, so Parse reads them as hex again.
                    sb.Append( "0x" + ((uint)dValue).ToString("x", ci) );
                }
                else
                {
                    sb.Append( dValue.ToString(ci));
                }
                
            }

            /// <summary>
            /// Appends this one condition in the syntax Parse accepts, with a space after any
            /// operator; the outer ToString adds the ';' separators.
            /// </summary>
            public void ToString(StringBuilder sb, CultureInfo ci)
            {

                switch (Operation)
                {
                    case Operation.Equal:
                        PrintNumber(sb, ci, Value1, Value1Hex);
                        break;
                    case Operation.Unequal:
                        sb.Append("<> ");
                        PrintNumber(sb, ci, Value1, Value1Hex);
                        break;
                    case Operation.Greater:
                        sb.Append("> ");
                        PrintNumber(sb, ci, Value1, Value1Hex);
                        break;
                    case Operation.GreaterOrEqual:
                        sb.Append(">= ");
                        PrintNumber(sb, ci, Value1, Value1Hex);
                        break;
                    case Operation.Less:
                        sb.Append("< ");
                        PrintNumber(sb, ci, Value1, Value1Hex);
                        break;
                    case Operation.LessOrEqual:
                        sb.Append("<= ");
                        PrintNumber(sb, ci, Value1, Value1Hex);
                        break;
                    case Operation.Range:
                        PrintNumber(sb, ci, Value1, Value1Hex);
                        sb.Append(" - ");
                        PrintNumber(sb, ci, Value2, Value2Hex);
                        break;

                    case Operation.AllBitsSet:
                        sb.Append("=& ");
                        PrintNumber(sb, ci, Value1, Value1Hex);
                        break;
                    case Operation.AnyBitSet:
                        sb.Append("& ");
                        PrintNumber(sb, ci, Value1, Value1Hex);
                        break;
                    case Operation.Anything:
                        sb.Append("*");


                        break;
                    default:
                        break;

                }
            }

            public string ToString(CultureInfo ci)
            {
                StringBuilder sb = new StringBuilder();
                ToString(sb, ci);
                return sb.ToString();
            }


            public override string ToString()
            {
                return ToString(CultureInfo.CurrentCulture);
            }

            /// <summary>
            /// Equality tests compare doubles exactly. The bit operations truncate both sides to
            /// uint first.
            /// </summary>
            public bool Match(double value)
            {

                switch (Operation)
                {
                    case Operation.Equal:
                        return value == Value1;
                    case Operation.Unequal:
                        return value != Value1;
                    case Operation.Greater:
                        return value > Value1;
                    case Operation.GreaterOrEqual:
                        return value >= Value1;
                    case Operation.Less:
                        return value < Value1;
                    case Operation.LessOrEqual:
                        return value <= Value1;
                    case Operation.Range:
                        return (value >= Value1) && (value <= Value2);

                    case Operation.AnyBitSet:
                        return (((uint)value & (uint)Value1) != 0);

                    case Operation.AllBitsSet:
                        // True when the value has no bits outside the mask. Example: mask 0x0F
                        // with value 0x05 gives 5 & 15 = 5, a match; value 0x15 gives 0x05, which
                        // differs from 0x15, so no match.
                        return (((uint)value & (uint)Value1) == (uint)value);

                    case Operation.Anything:
                        return true;
                    default:
                        return false;

                }
            }
        }

   

        /// <summary>
        /// Replaced as a whole by a successful Parse; Deserialize adds to it directly.
        /// </summary>
        public List<Range> Items=new List<Range>();


        /// <summary>
        /// A null expression leaves Items as they were. An empty string yields an empty list.
        /// </summary>
        public void Parse(string expression, CultureInfo ci)
        {
            if ( expression == null )
                return;

            // All spaces are removed before parsing, which is why ToString can put spaces after
            // operators.
            expression = expression.Replace(" ", "");

            List<Range> items = new List<Range>();

            int pos = 0;
            while (pos < expression.Length)
            {
                Range range = Range.Parse(expression, ref pos, ci);
                if (range == null)
                    throw new FormatException( String.Format("Couldn't parse at {0}", pos));

                items.Add(range);
            }

            Items = items;
        }

        public void ToString(StringBuilder sb, CultureInfo ci)
        {
            bool bFirst = true;

            foreach (Range range in Items)
            {
                if (bFirst)
                {
                    bFirst = false;
                }
                else
                {
                    sb.Append(";");
                }
                    

                range.ToString(sb, ci);
            }
        }

        public string ToString(CultureInfo ci)
        {
            StringBuilder sb = new StringBuilder();
            ToString(sb, ci);
            return sb.ToString();
        }


        public override string ToString()
        {
            return ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Matches if any range matches; an empty list matches nothing.
        /// </summary>
        public bool Match(double value)
        {
            foreach (Range range in Items)
            {
                if (range.Match(value))
                    return true;
            }

            return false;
        }

    }

}
