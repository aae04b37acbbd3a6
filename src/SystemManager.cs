/*
 * Offers one static call that forces a full .NET garbage collection.
 */
using System;
using UnityEngine;

internal class SystemManager
{
    public static void Clean()
    {
        GC.Collect();
    }
}
