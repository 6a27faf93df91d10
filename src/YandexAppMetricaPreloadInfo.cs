/*
 * Carries a tracking ID plus extra string pairs. The constructor zeroes all fields through this()
 * and creates an empty dictionary, which a default instance lacks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[Serializable, StructLayout(LayoutKind.Sequential)]
public struct YandexAppMetricaPreloadInfo
{
    public YandexAppMetricaPreloadInfo(string trackingId)
        : this()
    {
        TrackingId = trackingId;
        AdditionalInfo = new Dictionary<string, string>();
    }

    public string TrackingId { get; private set; }
    public Dictionary<string, string> AdditionalInfo { get; private set; }
}
