using System;
using UnityEngine;

public static class PerformanceTest
{
    /// <summary>
    /// Runs the method and logs how long it took.
    /// </summary>
    public static void TestMethod(Action method)
    {
        System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
        method();
        stopwatch.Stop();
        Debug.Log(method.Method.Name + " took " + stopwatch.Elapsed.TotalMilliseconds + " ms");
    }
}
