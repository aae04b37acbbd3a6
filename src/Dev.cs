/*
 * Wraps Unity's Debug logging so every message gets an "[APP]" prefix and stands apart in the
 * console. Every method carries Conditional(ENABLE_LOGS), so unless that symbol is defined where
 * the calling code compiles, the compiler drops the call and never evaluates its arguments. The
 * overloads follow Debug's own: a plain message, a message with a context object that the console
 * highlights when selected, and format variants that take arguments. Exceptions are handed on
 * without the prefix.
 */
using JsonFx.Json;
using UnityEngine;
using System.Diagnostics;

/// <summary>
/// Utility for Debugging
/// </summary>
public sealed class Dev {
    /// <summary>
    /// Must match the define symbol exactly; with it missing, every call below disappears from
    /// callers, including any side effects in their arguments.
    /// </summary>
    public const string ENABLE_LOGS = "ENABLE_LOGS";

    /// <summary>
    /// Flags message as debug.log for easier debugging
    /// </summary>
    [System.Diagnostics.Conditional(ENABLE_LOGS)]
    public static void Log(object message) {
        // Formatting through {0} turns any object into text by its ToString, and a null message
        // logs just the prefix.
        UnityEngine.Debug.Log(string.Format("[APP] {0}", message));
    }

    /// <summary>
    /// Flags message as debug.log for easier debugging
    /// </summary>
    [System.Diagnostics.Conditional(ENABLE_LOGS)]
    public static void Log(object message, UnityEngine.Object context) {
        UnityEngine.Debug.Log(string.Format("[APP] {0}", message), context);
    }

    /// <summary>
    /// Flags message as debug.log for easier debugging
    /// </summary>
    [System.Diagnostics.Conditional(ENABLE_LOGS)]
    public static void LogFormat(string message, params object[] args) {
        // The prefix is joined to the format string before formatting and holds no braces, so
        // argument indices are unchanged: LogFormat("{0} hits", 3) logs "[APP] 3 hits".
        UnityEngine.Debug.LogFormat("[APP] " + message, args);
    }

    /// <summary>
    /// Flags message as debug.log for easier debugging
    /// </summary>
    [System.Diagnostics.Conditional(ENABLE_LOGS)]
    public static void LogFormat(UnityEngine.Object context, string message, params object[] args) {
        // The context comes first here, matching the order of Debug's format overload, unlike the
        // plain overloads where it comes last.
        UnityEngine.Debug.LogFormat(context, "[APP] " + message, args);
    }

    /// <summary>
    /// Flags message as debug.LogWarning for easier debugging
    /// </summary>
    [System.Diagnostics.Conditional(ENABLE_LOGS)]
    public static void LogWarning(object message) {
        UnityEngine.Debug.LogWarning(string.Format("[APP] {0}", message));
    }

    /// <summary>
    /// Flags message as debug.LogWarning for easier debugging
    /// </summary>
    [System.Diagnostics.Conditional(ENABLE_LOGS)]
    public static void LogWarning(object message, UnityEngine.Object context) {
        // The context object is passed through unchanged, so selecting the entry in the console
        // still points at that object.
        UnityEngine.Debug.LogWarning(string.Format("[APP] {0}", message), context);
    }

    /// <summary>
    /// Flags message as debug.LogWarning for easier debugging
    /// </summary>
    [System.Diagnostics.Conditional(ENABLE_LOGS)]
    public static void LogWarningFormat(string message, params object[] args) {
        UnityEngine.Debug.LogWarningFormat("[APP] " + message, args);
    }

    /// <summary>
    /// Flags message as debug.LogWarning for easier debugging
    /// </summary>
    [System.Diagnostics.Conditional(ENABLE_LOGS)]
    public static void LogWarningFormat(UnityEngine.Object context, string message, params object[] args) {
        UnityEngine.Debug.LogWarningFormat(context, "[APP] " + message, args);
    }

    /// <summary>
    /// Flags message as debug.LogError for easier debugging
    /// </summary>
    [System.Diagnostics.Conditional(ENABLE_LOGS)]
    public static void LogError(object message) {
        UnityEngine.Debug.LogError(string.Format("[APP] {0}", message));
    }

    /// <summary>
    /// Flags message as debug.LogError for easier debugging
    /// </summary>
    [System.Diagnostics.Conditional(ENABLE_LOGS)]
    public static void LogError(object message, UnityEngine.Object context) {
        UnityEngine.Debug.LogError(string.Format("[APP] {0}", message), context);
    }

    /// <summary>
    /// Flags message as debug.LogError for easier debugging
    /// </summary>
    [System.Diagnostics.Conditional(ENABLE_LOGS)]
    public static void LogErrorFormat(string message, params object[] args) {
        UnityEngine.Debug.LogErrorFormat("[APP] " + message, args);
    }

    /// <summary>
    /// Flags message as debug.LogError for easier debugging
    /// </summary>
    [System.Diagnostics.Conditional(ENABLE_LOGS)]
    public static void LogErrorFormat(UnityEngine.Object context, string message, params object[] args) {
        UnityEngine.Debug.LogErrorFormat(context, "[APP] " + message, args);
    }

    /// <summary>
    /// Flags message as debug.LogException for easier debugging
    /// </summary>
    [System.Diagnostics.Conditional(ENABLE_LOGS)]
    public static void LogException(System.Exception exception) {
        // Exceptions are not wrapped in the prefix, so the console keeps its own formatting and
        // stack trace for them.
        UnityEngine.Debug.LogException(exception);
    }

    /// <summary>
    /// Flags message as debug.LogException for easier debugging
    /// </summary>
    [System.Diagnostics.Conditional(ENABLE_LOGS)]
    public static void LogException(System.Exception exception, UnityEngine.Object context) {
        // Same as above, but tied to a context object.
        UnityEngine.Debug.LogException(exception, context);
    }
}
