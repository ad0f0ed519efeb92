// Stand-in for Solrovan.Sys (the host's system API): licence check, debug log.
using System.Diagnostics;

namespace Solrovan.Sys
{
    public static class Configuration
    {
        /// <summary>The stand-in holds no licence: every key is refused.</summary>
        public static int CheckLicense(string key)
        {
            return 0;
        }
    }

    public enum EVT_LOG_TYPE
    {
        EVT_LOG_DEBUG,
        EVT_LOG_TEXT,
        EVT_LOG_WARNING,
        EVT_LOG_ERROR,
        EVT_LOG_TYPE_INFO,
        EVT_LOG_TYPE_DRIVER,
        EVT_LOG_TYPE_WARNING,
        LOG_DBG,
        LOG_DBG_IGNOR,
        LOG_ERROR,
        LOG_NO_CHOICE,
        EVTLOG_INFORMATION,
        EVTLOG_ERROR
    }

    public interface IDebugLog
    {
        void DoDbgLog(string log_id, string sub_id, string message, EVT_LOG_TYPE type);
    }

    public static class DebugLog
    {
        private class TraceDebugLog : IDebugLog
        {
            public void DoDbgLog(string log_id, string sub_id, string message, EVT_LOG_TYPE type)
            {
                Trace.WriteLine($"[{type}] {log_id} {sub_id}: {message}");
            }
        }

        public static IDebugLog Implementation { get; } = new TraceDebugLog();

        public static void DoDbgLog(string log_id, string sub_id, string message, EVT_LOG_TYPE type)
        {
            Implementation.DoDbgLog(log_id, sub_id, message, type);
        }
    }
}
