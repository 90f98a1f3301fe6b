/*
 * Builds batch and job names from a date and a pattern in which text between two @ signs is a
 * placeholder, and @@ outside a placeholder stands for a literal @. Split turns the pattern into
 * constant and placeholder pieces lazily. Format walks those pieces, copying constants and
 * replacing each placeholder with a date part, a week number, a localized day or month
 * abbreviation, or the shift name. The culture overload supplies the culture's own abbreviations.
 * Validate checks a pattern by formatting the current time and catching any exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace Siemens.Industry.ProcessManagement.PMQuality.FunctionBlocks
{
    class PmqNameFormatter
    {
        /// <summary>
        /// Shared by all calls and used only for week numbers, so weeks are Gregorian whatever
        /// calendar the format provider uses.
        /// </summary>
        private static GregorianCalendar _Calendar = new GregorianCalendar();

        enum LiteralType
        {
            Constant,
            PlaceHolder
        }

        struct NameComponent
        {
            public string Literal;
            public LiteralType LiteralType;

            public NameComponent( string literal, LiteralType literalType )
            {
                Literal = literal;
                LiteralType = literalType;
            }
        }

        static IEnumerable<NameComponent> Split( string format)
        {
            StringBuilder sb = new StringBuilder();
            bool isInPlaceHolder = false;
            for( int i = 0; i< format.Length; i++)
            {
                char thisChar = format[ i ];
                char nextChar = ( i < format.Length - 1 ) ? format[ i + 1 ] : '\0';
                // Inside a placeholder there is no escape; the first @ always closes it.
                if( isInPlaceHolder )
                {
                    if( thisChar == '@' )
                    {
                        yield return new NameComponent( sb.ToString(), LiteralType.PlaceHolder );
                        sb = new StringBuilder();
                        isInPlaceHolder = false;
                    }
                    else
                    {
                        sb.Append( thisChar );
                    }
                }
                else
                {
                    // A doubled @ in text becomes one literal @, and skipping the second keeps it
                    // from opening a placeholder.
                    if( thisChar == '@' && nextChar == '@' )
                    {
                        sb.Append( '@' );
                        i++;
                    }
                    else if( thisChar == '@' && nextChar != '@' )
                    {
                        // Empty constants are not yielded, e.g. when the pattern starts with a
                        // placeholder. A placeholder is never empty, since @@ is an escape and a
                        // trailing @ ends in the exception below.
                        if( sb.Length > 0 ) yield return new NameComponent( sb.ToString(), LiteralType.Constant );
                        sb = new StringBuilder();
                        isInPlaceHolder = true;
                    }
                    else
                    {
                        sb.Append( thisChar );
                    }
                }
            }

            // A pattern ending inside a placeholder, such as "Day@dd", fails here after the
            // earlier pieces were already yielded.
            if( isInPlaceHolder ) throw new ArgumentException( "Place holder is not closed", "format" );

            if( sb.Length > 0 ) yield return new NameComponent( sb.ToString(), LiteralType.Constant );

        }

        /// <summary>
        /// Placeholders are matched exactly and case-sensitively, and any other text throws
        /// ArgumentException. dayNames is indexed by DayOfWeek (Sunday is 0) and monthNames by
        /// month minus one, so they need seven and twelve entries.
        /// </summary>
        public static string Format( DateTime dt, string shiftName, bool allowShift, string format, IFormatProvider fp, string[] dayNames, string[] monthNames)
        {
            StringBuilder sb = new StringBuilder();
            int weekOfYear;
            foreach( var component in Split( format ) )
            {
                if( component.LiteralType == LiteralType.Constant )
                {
                    sb.Append( component.Literal );
                }
                else if( component.LiteralType == LiteralType.PlaceHolder )
                {
                    switch( component.Literal )
                    {
                        case "yy":
                        case "yyyy":
                        case "M":
                        case "MM":
                        case "d":
                        case "dd":
                        case "H":
                        case "HH":
                        case "m":
                        case "mm":
                            // A one-letter string passed to DateTime.ToString is read as a
                            // standard format ('d' is the short date, 'M' the month-day pattern).
                            // The % prefix forces the single custom field instead, e.g. day 5
                            // gives "5".
                            if( component.Literal.Length == 1 )
                            {
                                sb.Append( dt.ToString( "%" + component.Literal, fp ) );
                                break;
                            }
                            sb.Append( dt.ToString( component.Literal, fp ) );
                            break;
                        case "MMM":
                            sb.Append( monthNames[ dt.Month - 1 ] );
                            break;
                        case "ddd":
                            sb.Append( dayNames[ (int)dt.DayOfWeek ] );
                            break;
                        case "w":
                            // This is ISO-style week numbering, with weeks starting on Monday.
                            // Week 1 is the first week that has at least four days in the new
                            // year. A date is counted in the week of its Thursday, so the last
                            // Monday to Wednesday of December can be in week 1.
                            weekOfYear = _Calendar.GetWeekOfYear( dt.AddDays( 3 - ( (int)dt.DayOfWeek + 6 ) % 7 ), CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday );
                            // The AddDays shift moves dt to the Thursday of its Monday-based week.
                            // (DayOfWeek + 6) % 7 makes Monday 0 and Sunday 6, so a Sunday goes
                            // back three days and a Monday forward three. 'D' writes the number
                            // unpadded.
                            sb.Append( weekOfYear.ToString( "D", fp ) );
                            break;
                        case "ww":
                            weekOfYear = _Calendar.GetWeekOfYear( dt.AddDays( 3 - ( (int)dt.DayOfWeek + 6 ) % 7 ), CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday );
                            // 'D2' pads to two digits, so week 7 becomes "07".
                            sb.Append( weekOfYear.ToString( "D2", fp ) );
                            break;
                        case "Shift":
                            // With allowShift false the Shift placeholder is rejected rather than
                            // written.
                            if( !allowShift ) throw new ArgumentException( "The current mode doesn't allow shifts as format specifier.", "format" );
                            sb.Append( shiftName );
                            break;
                        default:
                            throw new ArgumentException( string.Format( "Format specifier '{0}' not supported", component.Literal ), "format" );
                    }
                }
            }
            return sb.ToString();
        }

        public static string Format( DateTime dt, string shiftName, bool allowShift, string format, CultureInfo ci )
        {
            return Format( dt, shiftName, allowShift, format, ci, GetDefaultDayNames( ci ), GetDefaultMonthNames( ci ) );
        }

        /// <summary>
        /// Uses a dummy shift name and reports any exception as false, e.g. an unknown specifier,
        /// an unclosed placeholder, or Shift when not allowed.
        /// </summary>
        public bool Validate( string format, bool allowShift )
        {
            try
            {
                Format( DateTime.Now, "Any", allowShift, format, CultureInfo.CurrentCulture );
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static string[] GetDefaultDayNames( CultureInfo ci )
        {
            return ci.DateTimeFormat.AbbreviatedDayNames;
        }

        /// <summary>
        /// AbbreviatedMonthNames has thirteen entries to cover calendars with a thirteenth month.
        /// Trimming to twelve leaves one entry per month for the MMM lookup.
        /// </summary>
        public static string[] GetDefaultMonthNames( CultureInfo ci )
        {
            List<string> names = new List<string>();
            foreach( var name in ci.DateTimeFormat.AbbreviatedMonthNames ) names.Add( name ); 
            while( names.Count > 12 ) names.RemoveAt( names.Count - 1 );
            return names.ToArray();
        }
    }
}
