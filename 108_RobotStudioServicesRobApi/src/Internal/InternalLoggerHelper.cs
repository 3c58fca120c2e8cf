/*
 * Relays log output to callbacks the host assigns; calls made while a callback is unset are
 * dropped. Each log callback is a single-slot property, so setting it replaces the previous
 * handler, while flush is an event that can have several subscribers.
 */
using System;

namespace RobotStudio.Services.RobApi.Internal
{
    public static class InternalLoggerHelper
    {
        public static Action<String> RobApiLogCallback { get; set; }
        public static Action<String[]> UsageLogCallback { get; set; }
        public static event Action FlushLogCallback;

        public static void AddToRobApiLog(String text)
        {
            AddToRobApiLog(text, includeTimestamp: true);
        }

        public static void AddToRobApiLog(String text, bool includeTimestamp)
        {
            if (includeTimestamp)
            {
                // Prefixes the text with the local 24-hour time including milliseconds, followed
                // by a space.
                var timestamp = DateTime.Now.ToString("HH:mm:ss.fff");
                RobApiLogCallback?.Invoke(timestamp + " " + text);
            }
            else
            {
                RobApiLogCallback?.Invoke(text);
            }
        }

        public static void AddToUsageLog(params String[] args)
        {
            UsageLogCallback?.Invoke(args);
        }

        public static void FlushLogs()
        {
            FlushLogCallback?.Invoke();
        }
    }
}
