/*
 * Works with 15-minute time slots: two methods floor a time to the start of its slot, one formats
 * the exact time, and GetPrevInterval/GetNextInterval move one slot back or forward.
 */
using System;

namespace Brarovo.Front.Api.ObreVex.Domain.Extensions
{
    public static class DateTimeExtensions
    {
        public static string ToStartIntervalString(this DateTime dateTime)
        {
            var hour = dateTime.Hour.ToString("D2");
            // Example: 10:47 gives 47/15=3 and 3*15=45, so "10:45"; D2 pads minute 0 to "00".
            var minute = (dateTime.Minute / 15 * 15).ToString("D2");// округление минут (мусорная практика, но иначе никак)
            return $"{hour}:{minute}";
        }

        public static string ToIntervalString(this DateTime dateTime)
        {
            var hour = dateTime.Hour.ToString("D2");
            // No flooring here, so 10:47 stays "10:47".
            var minute = dateTime.Minute.ToString("D2");
            return $"{hour}:{minute}";
        }

        public static DateTime ToStartInterval(this DateTime dateTime)
        {
            var minute = dateTime.Minute / 15 * 15;// округление минут (мусорная практика, но иначе никак)
            // Seconds and milliseconds are dropped, and the result's Kind is always Unspecified
            // whatever the input's Kind was.
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, minute, 0);
        }

        public static DateTime GetPrevInterval(this DateTime interval)
        {
            return interval.AddMinutes(-15);
        }

        public static DateTime GetNextInterval(this DateTime interval)
        {
            return interval.AddMinutes(15);
        }
    }
}
