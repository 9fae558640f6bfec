/*
 * Static helpers that convert between page counts and percentages and parse numeric strings;
 * nothing is cached, and bad input throws from Convert to the caller.
 */
using System;
using System.Linq;

namespace WinOfflineReader.Utils
{
    public static class PrintPagesUtils
    {
        public static int getPercentageToPages(long totalPages, string pageRange)
        {
            // The cast truncates toward zero: 7 pages at "50" gives 3.5, returned as 3.
            int printPages = (int)(Convert.ToDouble(totalPages) * (Convert.ToDouble(pageRange) / 100));
            return printPages;
        }

        public static float getPagesToPercentage(long totalPages, long remainPage)
        {
            // Rounds half away from zero, so 1 of 8 pages gives 12.5 and then 13; negative results
            // are clamped to 0.
            long percentage = (long)Math.Round(((Convert.ToDouble(remainPage) * 100) / Convert.ToDouble(totalPages)), MidpointRounding.AwayFromZero);

            if (percentage <= 0)
            {
                percentage = 0;
            }
            return percentage;
        }
        public static int numberValidation(string val)
        {
            String newValue = val;

            newValue = newValue.Replace(" ", "");
            return Convert.ToInt32(newValue);
        }
        public static int[] stringArrToNum(string val)
        {
            int[] numArr = { };

            if (String.IsNullOrEmpty(val))
            {
                return numArr;
            }
            // Null or empty input gives an empty array; an empty piece, as in "1,,2", throws
            // FormatException.
            numArr = val.Split(',').Select(n => Convert.ToInt32(n)).ToArray();
            return numArr;
        }
    }
}
