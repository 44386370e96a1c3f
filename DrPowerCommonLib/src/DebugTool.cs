/*
 * Writes trace messages only when a registry debug flag is on, rereading that flag at most once
 * every ten seconds and caching it in static state shared by all callers.
 */
using System;
using System.Diagnostics;

using DrPowerCommonLib;

namespace DrPowerCommonLib
{
    public class DebugTool
    {
        /// <summary>
        /// Time of the last successful flag read; it starts at DateTime.MinValue, so the first
        /// WriteLine always reads the registry.
        /// </summary>
        private static DateTime dtLastUpdateTime { get; set; }
        private static bool m_EnableDebug { get; set; }

        public static void WriteLine(string Message)
        {
            try
            {
                CheckDebugFlag();
                if (m_EnableDebug)
                    Trace.WriteLine(Message);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.ToString());
            }
        }

        private static void CheckDebugFlag()
        {
            try
            {
                if (DateTime.Now.Subtract(dtLastUpdateTime).TotalSeconds < 10)
                    return;

                m_EnableDebug = DrPowerRecordDataAccess.GetDrPowerDebugFlag();
                dtLastUpdateTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                m_EnableDebug = false;
                Trace.WriteLine(ex.ToString());
            }
        }
    }

}
