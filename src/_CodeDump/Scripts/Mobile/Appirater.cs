/*
 * On Android only, calls the native initAppirater function from the javabridge library when the
 * app launches.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class Appirater
{

    [DllImport ("javabridge")]
    private static extern void initAppirater();

    public static void OnAppLaunched(){
        if (JNIUtils.RunningOnAndroid())
            initAppirater();
    }
}
