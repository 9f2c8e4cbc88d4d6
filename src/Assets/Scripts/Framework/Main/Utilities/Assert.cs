/*
 * Editor-only checks that log a message when a condition is false. Inside the editor, Test reports
 * an error and Warn a warning; otherwise both fall back to a plain log. The Conditional attribute
 * removes every call, including argument evaluation, from builds without UNITY_EDITOR.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class Assert
{
    /// <summary>
    /// This overload takes only a context object and ignores both arguments.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void Test(bool comparison, UnityEngine.Object context)
    {
    }

    [Conditional("UNITY_EDITOR")]
    public static void Test(bool comparison, string message = "", UnityEngine.Object context = null)
    {
        if (!comparison)
        {
            if (Application.isEditor)
            {
		        Debug.LogError(message, context);
            }
            else
            {
                Debug.Log(message, context);
            }
        }
    }

    /// <summary>
    /// Throw only logs the message as a warning and returns; it raises no exception.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public static void Throw(string message)
    {
        Debug.LogWarning(message);
    }

    [Conditional("UNITY_EDITOR")]
    public static void Warn(bool comparison, UnityEngine.Object context)
    {
    }

    [Conditional("UNITY_EDITOR")]
    public static void Warn(bool comparison, string message = "", UnityEngine.Object context = null)
    {
        if (!comparison)
        {
            if (Application.isEditor)
            {
                Debug.LogWarning(message, context);
            }
            else
            {
                Debug.Log(message, context);
            }
        }
    }
}
