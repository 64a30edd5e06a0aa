/*
 * Keeps a correction, in seconds, between the device clock and a reference clock, and exposes
 * corrected Now and UtcNow. The reference comes from the backend, or from three parallel NTP
 * queries that are put to a vote when no backend exists. A local offset is rebuilt at each session
 * start from values saved in PlayerPrefs at pause or quit. Two running totals count only increases
 * of each offset, and these totals survive through WriteState and ReadState. Awake and resume call
 * SessionStart, while pause and quit save the local state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class TimeSync : MonoBehaviour, SerializableObject
{
    private const bool SYNC_WITH_BACKEND = true;
    /// <summary>
    /// Seconds within which two NTP offsets count as the same; 3 and 8 match, but 3 and 9 do not.
    /// </summary>
    private const float TOLERANCE = 5;
    /// <summary>
    /// Seconds a computed boot time must move forward before GetTimeOffset adds the jump to the
    /// stored offset.
    /// </summary>
    private const int BOOT_TIME_OFFSET_THRESHOLD = 300;//5 min
    private const int NTP_TRY_COUNT = 3; //how many time to try ntp calculation before giving up
    /// <summary>
    /// Added to both branches of timeOffset, so it shifts Now and UtcNow whichever source is
    /// active.
    /// </summary>
    public static long DEBUG_OFFSET = 0;
    private long _localTimeOffset;
    private long? _ntpTimeOffset;
    private long _previousLocalTimeOffset;
    private long _previousNtpTimeOffset;
    private long _cumulatedLocalTime;
    private long _cumulatedNetworkTime;
    /// <summary>
    /// Captured in Awake so networkAvailable can tell whether it is running on the main thread.
    /// </summary>
    private Thread _mainThread;

	private void Awake()
    {
	    _mainThread = Thread.CurrentThread;
        SessionStart();
    }

    public IEnumerator SyncWithNetwork()
    {
        // Stored before the refresh so that UpdateCumulatedNetworkTime at the end can measure how
        // much the offset grew.
        if (_ntpTimeOffset != null)
        {
            _previousNtpTimeOffset = _ntpTimeOffset.Value;
        }
        if (networkAvailable)
        {
            var watch = Stopwatch.StartNew();
            if (Backend.instance != null)
            {
                yield return Backend.instance.GetCurrentTime((time) =>
                {
                    var referenceTime = Utils.EPOCH.AddMilliseconds(time);
                    // Positive when the device clock runs ahead of the backend; if the device is
                    // 30 s ahead, the offset is 30.
                    _ntpTimeOffset = (long)(DateTime.UtcNow - referenceTime).TotalSeconds;
                    Debug.LogFormat("Time offset from backend: {0}", _ntpTimeOffset);
                }).coroutine;
            }
            else
            {
                // Three NtpImpl calls run on background threads, and the coroutine polls them once
                // per frame until every thread has ended.
                var jobs = new BackgroundJobList<long?>(new BackgroundJob<long?>(() => NtpImpl()), new BackgroundJob<long?>(() => NtpImpl()), new BackgroundJob<long?>(() => NtpImpl()));
                while (jobs.GetAliveJobCount() > 0)
                {
                    yield return null;
                }

                var results = jobs.GetResults();

                _ntpTimeOffset = ProcessNTPOffsets(results);
            }
            watch.Stop();
            Debug.LogFormat("Time synced in {0}ms", watch.ElapsedMilliseconds);
            if (_ntpTimeOffset != null)
            {
                // A valid network offset also becomes the local offset, so later pause saves
                // persist it.
                _localTimeOffset = _ntpTimeOffset.Value;
            }
        }
        else
        {
            // Clearing this makes timeOffset fall back to the local offset.
            _ntpTimeOffset = null;
        }

        UpdateCumulatedNetworkTime();
    }

    private long? ProcessNTPOffsets(long?[] results)
    {
        // Expects exactly three results, one for each job built in SyncWithNetwork.
        Debug.LogFormat("NTP values: {0}, {1}, {2}", results[0], results[1], results[2]);
        var unique = results.Distinct(OffsetComparer);
        var distinctEntries = unique as long?[] ?? unique.ToArray();
        if (distinctEntries.Length == 1)
        {
            Debug.LogFormat("NTP offset from all servers is the same: {0}", distinctEntries[0]);
            return distinctEntries[0];
        }
        // With {100, 100, null} the null count is 1, 100 matches twice and null once, so 100 wins;
        // {100, null, null} fails the null check and returns null.
        if (distinctEntries.Length == 2 && results.Count(v => !v.HasValue) < 2)
        {
            var maxKey = distinctEntries.MaxBy(v => results.Count(result => OffsetComparer(v, result)));
            Debug.LogFormat("NTP offset is similar from two servers, choosing {0}", maxKey);

            return maxKey;
        }

        Debug.LogErrorFormat("Returned NTP offsets are not matching! R1: {0}, R2: {1}, R3: {2}", results[0], results[1], results[2]);
        return null;
    }

    private bool OffsetComparer(long? l, long? r)
    {
        if (l == null && r == null)
        {
            return true;
        }

        if (l == null || r == null)
        {
            return false;
        }

        // Differences are compared as float after subtracting as long.
        return Mathf.Abs((float) (l.Value - r.Value)) <= TOLERANCE;
    }

    /// <summary>
    /// With no BackendManager, this reads Application.internetReachability only on the main thread
    /// and reports false on any other thread.
    /// </summary>
    private bool networkAvailable =>
        BackendManager.instance != null
            ? BackendManager.instance.networkReachability != NetworkReachability.NotReachable
            : Thread.CurrentThread.Equals(_mainThread) && Application.internetReachability != NetworkReachability.NotReachable;

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            OnGameLeft();
        }
        else
        {
            SessionStart();
        }
    }

    private void OnApplicationQuit()
    {
        OnGameLeft();
    }

    public long timeOffset
    {
        get
        {
            if (_ntpTimeOffset != null && networkAvailable)
            {
                return _ntpTimeOffset.Value + DEBUG_OFFSET;
            }
            return _localTimeOffset + DEBUG_OFFSET;
        }
    }

    public int cumulatedLocalTime => (int) _cumulatedLocalTime;
    public int cumulatedNetworkTime => (int) _cumulatedNetworkTime;

    /// <summary>
    /// The offset is subtracted, so a device that runs 30 s fast gets Now equal to its clock minus
    /// 30 s.
    /// </summary>
    public DateTime Now => DateTime.Now.AddSeconds(-1f * timeOffset);
    public DateTime UtcNow => DateTime.UtcNow.AddSeconds(-1f * timeOffset);

    private void UpdateCumulatedNetworkTime()
    {
        // Only growth is counted; a smaller or unchanged offset leaves the total as it is.
        if (_ntpTimeOffset != null && _ntpTimeOffset > _previousNtpTimeOffset)
        {
            _cumulatedNetworkTime += _ntpTimeOffset.Value - _previousNtpTimeOffset;
            // Clamped because the public properties cast to int; a negative value after overflow
            // also saturates.
            if (_cumulatedNetworkTime < 0 || _cumulatedNetworkTime > Int32.MaxValue)
            {
                _cumulatedNetworkTime = Int32.MaxValue;
            }
        }
    }

    private void UpdateCumulatedLocalTime()
    {
        // With a previous value of 10 and a current value of 40, the total grows by 30; offsets of
        // zero or less add nothing.
        if (_localTimeOffset > 0 && _localTimeOffset > _previousLocalTimeOffset)
        {
            _cumulatedLocalTime += _localTimeOffset - _previousLocalTimeOffset;
            if (_cumulatedLocalTime < 0 || _cumulatedLocalTime > Int32.MaxValue)
            {
                _cumulatedLocalTime = Int32.MaxValue;
            }
        }
    }

    private void SessionStart()
    {
        // Must run before OnGameStarted replaces _localTimeOffset, because the difference between
        // the two drives both updates below.
        _previousLocalTimeOffset = _localTimeOffset;
        OnGameStarted();
        UpdateCumulatedLocalTime();

        if (networkAvailable)
        {
            if (_ntpTimeOffset != null)
            {
                // Carries the change in local offset measured since the last session over to the
                // network offset, keeping it in step without a new sync.
                _ntpTimeOffset += _localTimeOffset - _previousLocalTimeOffset;
            }
        }
    }

    /// <summary>
    /// Callers pass no argument, so the query goes to the pool name without a numbered prefix.
    /// </summary>
    private static long? NtpImpl(int serverNumber = -1)
    {
        var ntpServer = "pool.ntp.org";
        if (serverNumber >=0)
        {
            ntpServer = string.Format("{0}.{1}", serverNumber, ntpServer);
        }
        var ntpData = new byte[48];

        //LeapIndicator = 0 (no warning)
        //VersionNum = 3 (IPv4 only)
        //Mode = 3 (Client Mode)
        ntpData[0] = 0x1B;

        long? offset = null;
        try
        {
            var addresses = Dns.GetHostEntry(ntpServer).AddressList;
            var ipEndPoint = new IPEndPoint(addresses[0], 123);

            // Each attempt opens a new socket and sends a fresh request; the loop stops early at
            // the first reply that passes the year check.
            for (var i = 0; i < NTP_TRY_COUNT; i++)
            {
                using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                socket.ReceiveTimeout = 5000;
                socket.SendTimeout = 5000;
                socket.Connect(ipEndPoint);
                // A retry sends a fresh client request, not the reply that overwrote the buffer.
                Array.Clear(ntpData, 0, ntpData.Length);
                ntpData[0] = 0x1B;
                socket.Send(ntpData);
                var length = socket.Receive(ntpData);
                socket.Close();
                if (length == ntpData.Length)
                {
                    //Offset to get to the "Transmit Timestamp" field (time at which the reply
                    //departed the server for the client, in 64-bit timestamp format."
                    var intPart = (UInt64)ntpData[40] << 24 | (UInt64)ntpData[41] << 16 | (UInt64)ntpData[42] << 8 | ntpData[43];
                    var fractPart = (UInt64)ntpData[44] << 24 | (UInt64)ntpData[45] << 16 | (UInt64)ntpData[46] << 8 | ntpData[47];

                    // Converts the 32-bit fraction of a second to milliseconds; a fraction of
                    // 0x80000000 gives 500 ms.
                    var milliseconds = intPart * 1000 + (fractPart * 1000) / 0x100000000L;

                    var networkDateTime = (new DateTime(1900, 1, 1)).AddMilliseconds((long)milliseconds);

                    // Rejects replies whose decoded time lies outside this year range, and the
                    // next attempt is tried.
                    if (networkDateTime.Year >= 2017 && networkDateTime.Year < 2030)
                    {
                        offset = (long) (DateTime.UtcNow - networkDateTime).TotalSeconds;
                        break;
                    }
                }
            }
        }

        catch (Exception e)
        {
            // DNS, socket and timeout failures end up here, and the method returns null.
            Debug.LogException(e);
        }

        return offset;
    }

    private int GetTimeOffset()
    {
        // Boot time is derived from the current clock minus uptime, so moving the device clock
        // forward moves this value by the same amount.
        var bootTimestamp = GetBootTimestamp();
        var uptime = GetSystemUptime();
        // A missing or unparsable preference gives 0, which is replaced by the current value so
        // that first runs add nothing.
        long.TryParse(PlayerPrefs.GetString("lastBootTime"), out var lastBootTimestamp);
        if (lastBootTimestamp == 0)
        {
            lastBootTimestamp = bootTimestamp;
        }
        long.TryParse(PlayerPrefs.GetString("lastUptime"), out var lastUptime);
        if (lastUptime == 0)
        {
            lastUptime = uptime;
        }
        var offset = PlayerPrefs.GetInt("timeOffset");
        // A smaller uptime than the saved one leaves the saved offset unchanged.
        if (uptime < lastUptime)
        {
            //rebooted
        }
        else if (bootTimestamp - lastBootTimestamp > BOOT_TIME_OFFSET_THRESHOLD)
        {
            //device was powered down
            offset += (int)(bootTimestamp - lastBootTimestamp);
        }
        return offset;
    }

    private void OnGameStarted()
    {
        _localTimeOffset = GetTimeOffset();
    }

    private void OnGameLeft()
    {
        // Saved together with the boot time and uptime so GetTimeOffset can compare them at the
        // next session start.
        PlayerPrefs.SetInt("timeOffset", (int)_localTimeOffset);
        PlayerPrefs.SetString("lastBootTime", GetBootTimestamp().ToString());
        PlayerPrefs.SetString("lastUptime", GetSystemUptime().ToString());
    }

    private long GetSystemUptime()
    {
        var clazz = new AndroidJavaObject("android.os.SystemClock");
        var uptime = clazz.CallStatic<long>("elapsedRealtime");
        // Android's elapsedRealtime is in milliseconds; this returns whole seconds.
        return uptime / 1000;
    }

    private long GetBootTimestamp()
    {
        var uptime = GetSystemUptime();
        var timestamp = DateTime.UtcNow.AddSeconds(-uptime).ToUnixTimestamp();
        return timestamp / 1000;
    }

    public void WriteState(ES2Writer writer)
    {
        // Read order in ReadState must match this write order field by field.
        // The current offsets are saved as the previous ones, since the totals already include
        // them.
        writer.Write(_localTimeOffset);
        writer.Write(_cumulatedLocalTime);
        writer.Write(_ntpTimeOffset ?? _previousNtpTimeOffset);
        writer.Write(_cumulatedNetworkTime);
    }

    public void ReadState(StateReader reader)
    {
        // Loaded into the previous fields, so the two updates below add any rise of the current
        // offsets over the saved ones to the restored totals.
        _previousLocalTimeOffset = reader.Read<long>();
        _cumulatedLocalTime = reader.Read<long>();
        _previousNtpTimeOffset = reader.Read<long>();
        _cumulatedNetworkTime = reader.Read<long>();

        UpdateCumulatedLocalTime();
        UpdateCumulatedNetworkTime();
    }

    public override string ToString()
    {
        var desc = "Current time: {0}\nUTC: {1}\nUses system time: {2}\nLocal Offset: {3}\nNetwork Offset: {4}\nCumulated local: {5}\nCumulated NTP: {6}";
        return string.Format(desc, Now.ToString(), UtcNow.ToString(), "N/A", Utils.FormatTime(_localTimeOffset),
            _ntpTimeOffset == null ? "None" : Utils.FormatTime(_ntpTimeOffset.Value), Utils.FormatTime(_cumulatedLocalTime), Utils.FormatTime(_cumulatedNetworkTime));
    }

    /// <summary>
    /// Polled from the coroutine; results should be read only after GetAliveJobCount reaches zero,
    /// because each thread writes its own slot.
    /// </summary>
    private class BackgroundJobList<T>
    {
        public List<BackgroundJob<T>> jobList = new List<BackgroundJob<T>>();

        public BackgroundJobList(params BackgroundJob<T>[] jobs)
        {
            jobList.AddRange(jobs);
        }

        public int GetAliveJobCount()
        {
            var count = 0;
            for (var i = 0; i < jobList.Count; i++)
            {
                if (jobList[i].thread.IsAlive)
                {
                    count++;
                }
            }
            return count;
        }

        public T[] GetResults()
        {
            return jobList.Select(job => job.result).ToArray();
        }
    }

    private class BackgroundJob<T>
    {
        public Thread thread;
        public T result;

        public BackgroundJob(Func<T> execution)
        {
            // The thread starts from the constructor, and result stays at default(T) until
            // execution returns.
            thread = new Thread(() => result = execution());
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
