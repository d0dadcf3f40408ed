/*
 * Date helpers that fix a UTC+9 clock as the fallback time and convert device-local times to it.
 * Both parse methods log the error and return Now rather than throw on empty or unparsable input.
 */
using System;
using UnityEngine;

namespace Obnedor
{
    public sealed class DateUtil
    {
        public static TimeSpan JapanOffset { get { return new TimeSpan(9, 0, 0); } }
        /// <summary>
        /// Taken from two separate clock reads, so it is the device's UTC offset to within the
        /// ticks that pass between them. For example, it gives two hours on a UTC+2 device.
        /// </summary>
        public static TimeSpan LocalOffset { get { return new TimeSpan((DateTime.Now.Ticks - DateTime.UtcNow.Ticks)); } }
        public static DateTime Now { get { return DateTime.UtcNow.Add(JapanOffset); } }

        public static DateTime Parse(string s)
        {
            if (string.IsNullOrEmpty(s)) {
                return Now;
            }
            try {
                return DateTime.Parse(s);
            } catch (Exception e) {
                Debug.Log(e.Message);
            }
            return Now;
        }

        public static DateTime ParseExact(string s, string format, IFormatProvider provider)
        {
            if (string.IsNullOrEmpty(s) || string.IsNullOrEmpty(format)) {
                return Now;
            }
            try {
                return DateTime.ParseExact(s, format, provider);
            } catch (Exception e) {
                Debug.Log(e.Message);
            }
            return Now;
        }

        public static DateTime LocalToJapan(DateTime local)
        {
            // Relabels the ticks as Local without shifting them, then removes the device offset
            // and adds nine hours. For example, 10:00 on a UTC+2 device becomes 08:00, then 17:00.
            var converted = new DateTime(local.Ticks, DateTimeKind.Local);
            converted = converted.Add(new TimeSpan(-LocalOffset.Ticks));
            converted = converted.Add(JapanOffset);
            return converted;
        }
    }
}
