/*
 * Stateless helpers that the view models share: date parsing and formatting, rounding unit
 * conversions for temperature and length, a great-circle distance, a month label, an email pattern
 * check and URL encoding. None of them touch Session or keep state, so they can be called in any
 * order.
 */
using System;
using System.Net;

namespace ZalvaDor
{
    public static class Methods
    {
        /// <summary>
        /// Parses the text, converts it to local time and formats it in the current culture. A
        /// string with no zone parses as unspecified, and ToLocalTime treats that as UTC. Any parse
        /// failure, including null input, returns the input unchanged.
        /// </summary>
        public static string adjustTime(string time)
        {
            try
            {
                DateTime mDateTime = DateTime.Parse(time);
                mDateTime = mDateTime.ToLocalTime();
                return mDateTime.ToString();
            }
            catch
            {
                return time;
            }
        }

        public static string urlEncode(string value)
        {
            // Apostrophes are backslash-escaped before percent-encoding, so the added backslash is
            // encoded as well. Spaces become '+'.
            return WebUtility.UrlEncode(value.Replace("'", @"\'"));
        }

        public static int toCelsius(int temp)
        {
            // 0.5555556 approximates 5/9, and adding 0.5 before Math.Floor rounds half up. For
            // example, 212 gives 100.00001 + 0.5, which floors to 100.
            return ((int)Math.Floor(((0.5555556f) * (temp - 32)) + 0.5f));
        }

        public static int toFahrenheit(int temp)
        {
            // The cast truncates toward zero, so adding 0.5 rounds only non-negative results. For
            // example, 37 gives 66.6 + 32.5 = 99.1, which becomes 99.
            return ((int)((1.8f * temp) + 32.5f));
        }

        public static int toKelvin(int temp)
        {
            // Uses the same scaling as toCelsius plus 273.15, truncated by the cast. For example,
            // 32 gives 0 + 0.5 + 273.15, which becomes 273.
            return ((int)(((0.5555556f) * (temp - 32)) + 0.5f + 273.15f));
        }

        public static int kToFahrenheit(int temp)
        {
            // The subtraction makes the whole expression double and it is evaluated left to right,
            // so 9/5 is never integer division. For example, 300 gives 26.85 * 9 / 5 + 32 = 80.33;
            // adding 0.5 and truncating gives 80.
            return ((int)(((temp - 273.15) * 9/5 + 32) + 0.5));
        }

        public static double distanceDiffInMeters(double lat1, double lon1, double lat2, double lon2)
        {
            double latRad1 = Math.PI * lat1 / 180;
            double latRad2 = Math.PI * lat2 / 180;
            double lonDiffRad = Math.PI * (lon1 - lon2) / 180;
            // The spherical law of cosines gives the central angle between the two points, which
            // take inputs in degrees. Converted to degrees and multiplied by 60 it gives nautical
            // miles, by 1.1515 statute miles, and by 1609.344 meters.
            return Math.Acos(Math.Sin(latRad1) * Math.Sin(latRad2) + Math.Cos(latRad1) * Math.Cos(latRad2) * Math.Cos(lonDiffRad)) * 180 / Math.PI * 60 * 1.1515 * 1609.344;
        }
        
        /// <summary>
        /// month is relative to the current year: 1 to 11 name that month this year, while 0 and
        /// below count back into last year. For example, 3 gives March of this year, 0 gives
        /// December of last year and -1 gives November of last year; 12 also lands on case 0 but
        /// keeps this year. The remainder always lies between -11 and 11, so every value matches a
        /// case.
        /// </summary>
        public static string getMonthYearString(int month)
        {
            int year = DateTime.Now.Year;
            if (month < 1) year--;
            month = month % 12;
            switch (month)
            {
                case -11:
                    return "January, " + year;
                case -10:
                    return "February, " + year;
                case -9:
                    return "March, " + year;
                case -8:
                    return "April, " + year;
                case -7:
                    return "May, " + year;
                case -6:
                    return "June, " + year;
                case -5:
                    return "July, " + year;
                case -4:
                    return "August, " + year;
                case -3:
                    return "September, " + year;
                case -2:
                    return "October, " + year;
                case -1:
                    return "November, " + year;
                case 0:
                    return "December, " + year;
                case 1:
                    return "January, " + year;
                case 2:
                    return "February, " + year;
                case 3:
                    return "March, " + year;
                case 4:
                    return "April, " + year;
                case 5:
                    return "May, " + year;
                case 6:
                    return "June, " + year;
                case 7:
                    return "July, " + year;
                case 8:
                    return "August, " + year;
                case 9:
                    return "September, " + year;
                case 10:
                    return "October, " + year;
                case 11:
                    return "November, " + year;
                default:
                    return "";
            }
        }

        public static bool isValidEmail(string email)
        {
            return System.Text.RegularExpressions.Regex.Match(email, @"^\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*$").Success;
        }

        public static long millisecondsSince1970(DateTime dateTime)
        {
            // ToUniversalTime treats an unspecified kind as local time. The cast truncates the
            // result to whole milliseconds.
            return (long)(dateTime.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc))).TotalMilliseconds;
        }

        public static int feetToMeters(int feet)
        {
            // For non-negative input this divides by feet per meter and rounds half up. For
            // example, 10 gives 3.048 + 0.5, which truncates to 3.
            return (int) (feet/3.28084f + 0.5f);
        }

        public static int metersToFeet(int meters)
        {
            // For example, 3 gives 9.84 + 0.5, which truncates to 10.
            return (int)(meters * 3.28084f + 0.5f);
        }

        public static DateTime tryDateTimeParse(string date)
        {
            DateTime parseResult;
            // A null or unparsable string yields the current local time instead of an error, so
            // callers cannot tell a fallback from a parsed value.
            return DateTime.TryParse(date, out parseResult) ? parseResult : DateTime.Now;
        }
    }
}
