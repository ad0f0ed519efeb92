/*
 * Writes plugin log messages through DebugLog under one fixed log id. The level-specific helpers
 * tag each message with where it was logged. They capture the calling file path and member name
 * through caller info attributes and pass them to GenerateSubIdAndLog, which builds the sub id and
 * forwards the message to Log.
 */
using Solrovan.Sys;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using CommonUtils.Log.Helpers;

namespace VisualRadioPlugin.Utils
{
    internal static class PluginLog
    {
        private const string LOG_ID = "VisualRadioWpfPlugin";

        /// <summary>
        /// Callers of Log choose the sub id themselves, while the other helpers build it
        /// automatically.
        /// </summary>
        public static void Log(EVT_LOG_TYPE type, string sub_id, string message)
        {
            DebugLog.DoDbgLog(LOG_ID, sub_id, message, type);
        }

        public static void LogDebug(string message,
            [CallerFilePath] string file_path = null, [CallerMemberName] string member_name = null)
        {
            GenerateSubIdAndLog(EVT_LOG_TYPE.EVT_LOG_DEBUG, file_path, member_name, message);
        }

        public static void LogText(string message,
            [CallerFilePath] string file_path = null, [CallerMemberName] string member_name = null)
        {
            GenerateSubIdAndLog(EVT_LOG_TYPE.EVT_LOG_TEXT, file_path, member_name, message);
        }

        public static void LogWarning(string message,
            [CallerFilePath] string file_path = null, [CallerMemberName] string member_name = null)
        {
            GenerateSubIdAndLog(EVT_LOG_TYPE.EVT_LOG_WARNING, file_path, member_name, message);
        }

        public static void LogError(string message,
            [CallerFilePath] string file_path = null, [CallerMemberName] string member_name = null)
        {
            GenerateSubIdAndLog(EVT_LOG_TYPE.EVT_LOG_ERROR, file_path, member_name, message);
        }

        /// <summary>
        /// Exceptions are logged at error level, using the text produced by
        /// ExceptionExpander.Expand.
        /// </summary>
        public static void LogException(Exception exception,
            [CallerFilePath] string file_path = null, [CallerMemberName] string member_name = null)
        {
            GenerateSubIdAndLog(EVT_LOG_TYPE.EVT_LOG_ERROR, file_path, member_name, ExceptionExpander.Expand(exception));
        }

        private static void GenerateSubIdAndLog(EVT_LOG_TYPE type, string file_path, string member_name, string message)
        {
            // Only the file name is kept. For example, a caller in C:\src\Views\MainView.cs with
            // member Load gives the sub id MainView.cs->Load.
            var file_name = Path.GetFileName(file_path);
            var sub_id = $"{file_name}->{member_name}";

            Log(type, sub_id, message);
        }
    }
}
