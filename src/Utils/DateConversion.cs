/*
 * Converts between date strings, DateTime values and Unix timestamps counted in seconds (or
 * milliseconds for Millis) from the 1970 epoch. String inputs are first parsed with the current
 * culture, then with fixed day-first or month-first patterns, and the resulting DateTime is
 * subtracted from the epoch. The GMT and plain variants differ only in whether the local UTC
 * offset for that date is removed first. One shared instance is created on first access through
 * Instance.
 */
using System;
using System.Globalization;

namespace WinOfflineReader.Utils
{
    public class DateConversion
    {
        private static DateConversion _instance;
        public static DateConversion Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DateConversion();
                }
                return _instance;
            }
        }
        private readonly DateTime Jan1St1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// With no argument, returns the current UTC seconds since the epoch. Otherwise it parses
        /// the string and then subtracts the local zone's offset for that date, so with a +05:30
        /// offset the result is 19800 seconds smaller than convertDate gives for the same string.
        /// If neither fixed pattern matches, the FormatException from the month-first parse reaches
        /// the caller.
        /// </summary>
        public long convertDateGMT(String date = null)
        {
            TimeZone zone = TimeZone.CurrentTimeZone;
            DateTime dt, dts;
            TimeSpan span;
            if (date == null)
            {
                dts = DateTime.UtcNow;
                span = (dts.Subtract(new DateTime(1970, 1, 1)));
                return (long)span.TotalSeconds;

            }

            if (DateTime.TryParse(date, out dt))
            {
                String str = String.Format("{0:dd/MM/yyyy}", dt);
                
            }
            else
            {
                try
                {
                    dt = DateTime.ParseExact(date, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                }
                catch
                {
                    dt = DateTime.ParseExact(date, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                }
            }
            TimeSpan diff = zone.GetUtcOffset(dt);
            dt = dt.Subtract(diff);
            span = (dt.Subtract(new DateTime(1970, 1, 1)));
            return (long)span.TotalSeconds;

        }



        /// <summary>
        /// Treats the parsed wall-clock time as if it were UTC: no zone offset is applied before
        /// subtracting the epoch.
        /// </summary>
        public long convertDate(String date = null)
        {
            DateTime dt, dts;
            TimeSpan span;
            if (date == null)
            {
                dts = DateTime.UtcNow;
                span = (dts.Subtract(new DateTime(1970, 1, 1)));
                return (long)span.TotalSeconds;

            }

            if (DateTime.TryParse(date, out dt))
            {
                String str = String.Format("{0:dd/MM/yyyy}", dt);
                
            }
            else
            {
                try
                {
                    if (CultureInfo.InvariantCulture.DateTimeFormat.ShortDatePattern == "dd/MM/yyyy")
                    {
                        dt = DateTime.ParseExact(date, "dd/MM/yyyy", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        dt = DateTime.ParseExact(date, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                    }
                }
                catch
                {
                    dt = DateTime.ParseExact(date, "MM/dd/yyyy", CultureInfo.InvariantCulture);
                }
            }
            span = (dt.Subtract(new DateTime(1970, 1, 1)));
            return (long)span.TotalSeconds;

        }
        /// <summary>
        /// Adds the seconds to the epoch and converts the result to local time, so 86400 yields
        /// midnight UTC of the second epoch day, shifted by the local offset.
        /// </summary>
        public DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            DateTime dt = new DateTime(1970, 1, 1);
            dt = dt.AddSeconds(unixTimeStamp);
            TimeZone zone = TimeZone.CurrentTimeZone;
            dt = zone.ToLocalTime(dt);
            return dt;
        }
        public long convertDateCP(String date = null)
        {
            return (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }
        /// <summary>
        /// A string of ten or more characters gets a time near the end of the day appended. Shorter
        /// strings must already match the full month-first date-and-time pattern, or ParseExact
        /// throws.
        /// </summary>
        public long convertExpiryDate(String date)
        {

            DateTime dt;
            String shortPattern = CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern + " HH:mm:ss";
            if (date.Length >= 10)
                date = date + " 23:58:59";
            dt = DateTime.ParseExact(date, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

            return ConvertToUnixTime(dt);
        }

        /// <summary>
        /// DateTime subtraction ignores Kind, so a local or unspecified value is counted as if it
        /// were UTC.
        /// </summary>
        public long ConvertToUnixTime(DateTime datetime)
        {
            DateTime sTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (long)(datetime - sTime).TotalSeconds;
        }
        public long Millis => (long)(DateTime.UtcNow - Jan1St1970).TotalMilliseconds;
    }
}
