/*
 * Measures the frame rate of chosen processes by running a real-time ETW session on the Dxgi and
 * D3D9 providers and timing the present events they report. Start creates and configures the
 * session, opens a consumer and runs the blocking ProcessTrace on a background thread, which calls
 * OnEventRecord once per event. OnEventRecord feeds two stores under separate locks. The
 * _frameLock queues serve the live counter that GetDetailedStats reads for the PID given to
 * SetTargetProcessId. The _sessionLock lists collect frame times and per-second timeline buckets
 * between BeginSession and EndSession, which reduces them to an FpsSessionSummary.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace FenvaBex.Helpers;

/// <summary>
/// Init-only report built by EndSession; each FPS figure is 1000 divided by a frame time in
/// milliseconds, and the four Pct fields split the stored samples so they add up to about 100.
/// </summary>
public sealed class FpsSessionSummary
{
    public string GameName { get; init; } = string.Empty;
    public string ExecutableName { get; init; } = string.Empty;
    public string PresetName { get; init; } = string.Empty;
    public string EngineName { get; init; } = string.Empty;
    public DateTime StartedAt { get; init; }
    public DateTime EndedAt { get; init; }
    public TimeSpan Duration { get; init; }
    /// <summary>
    /// Counts every present event of the session, including the first one and events whose interval
    /// was rejected, so it can exceed the number of samples behind the other statistics.
    /// </summary>
    public int TotalFrames { get; init; }
    public double AvgFps { get; init; }
    public double MedianFps { get; init; }
    public double OnePercentLowFps { get; init; }
    public double PointOnePercentLowFps { get; init; }
    /// <summary>
    /// Derived from the longest frame time, so it is the lowest instantaneous rate; MaxFps comes
    /// from the shortest frame time.
    /// </summary>
    public double MinFps { get; init; }
    public double MaxFps { get; init; }
    public double AvgFrameTimeMs { get; init; }
    public double P99FrameTimeMs { get; init; }
    public double MaxFrameTimeMs { get; init; }
    /// <summary>
    /// Counts samples of 33.333 ms or more, so it always equals the share behind PctOver33_3Ms.
    /// </summary>
    public int StutterFrames33Ms { get; init; }
    public int SevereStutterFrames50Ms { get; init; }
    public double PctUnder8_3Ms { get; init; }
    public double Pct8_3To16_7Ms { get; init; }
    public double Pct16_7To33_3Ms { get; init; }
    public double PctOver33_3Ms { get; init; }
    public List<FpsTimelinePoint> Timeline { get; init; } = new();
}

public sealed class EtwFpsMonitor : IDisposable
{
    /// <summary>
    /// The session is addressed by this fixed name, both to start it and to stop any instance with
    /// the same name that is still running.
    /// </summary>
    private const string SessionName = "FenvaBex_FpsTrace";
    private const uint WNODE_FLAG_TRACED_GUID = 0x00020000;
    private const uint EVENT_TRACE_REAL_TIME_MODE = 0x00000100;
    private const uint EVENT_TRACE_CONTROL_STOP = 0x00000001;
    private const uint EVENT_CONTROL_CODE_ENABLE_PROVIDER = 0x00000001;
    private const uint PROCESS_TRACE_MODE_REAL_TIME = 0x00000100;
    private const uint PROCESS_TRACE_MODE_EVENT_RECORD = 0x10000000;
    private const uint PROCESS_TRACE_MODE_RAW_TIMESTAMP = 0x00001000;
    private const byte TRACE_LEVEL_INFORMATION = 4;
    /// <summary>
    /// Caps the float samples at about 8 MB; at 240 fps the cap is reached after roughly 8,333 s.
    /// Past it, frames are still counted and timeline buckets still filled, but percentiles cover
    /// only the stored samples.
    /// </summary>
    private const int MaxStoredSessionFrames = 2_000_000;

    private static readonly Guid DxgiProviderGuid = new("CA11C036-0102-4A2D-A6AD-F03CFED5D3C9");
    private static readonly Guid D3D9ProviderGuid = new("783ACA0A-790E-4D7F-8451-AA850511C6B9");
    /// <summary>
    /// Value OpenTraceW returns when it cannot open the consumer; also marks "no consumer open" for
    /// Stop.
    /// </summary>
    private static readonly ulong InvalidTraceHandle = ulong.MaxValue;

    private ulong _traceHandle = InvalidTraceHandle;
    private ulong _sessionHandle;
    private Thread? _traceThread;
    /// <summary>
    /// Keeps the callback delegate referenced for as long as native code may call it, so the
    /// garbage collector cannot reclaim it.
    /// </summary>
    private EventRecordCallbackDelegate? _callbackPin;
    /// <summary>
    /// Written by Start, Stop and the trace thread, and read by the callback without a lock.
    /// </summary>
    private volatile bool _running;
    /// <summary>
    /// PID for the live counter; 0 turns live tracking off.
    /// </summary>
    private int _targetPid;
    private readonly object _frameLock = new();
    /// <summary>
    /// Timestamps of present events within one second of the newest one; the queue length is the
    /// live FPS.
    /// </summary>
    private readonly Queue<long> _frameEventTicks = new();
    /// <summary>
    /// Frame intervals paired with their ending timestamp, trimmed to a 10 s window for the live 1%
    /// low.
    /// </summary>
    private readonly Queue<(long eventTick, double frameTimeMs)> _recentFrameTimes = new();
    /// <summary>
    /// Newest event timestamp in performance-counter ticks; 0 means no event has arrived yet, so
    /// the next event only seeds it.
    /// </summary>
    private long _lastEventTick;
    /// <summary>
    /// Stopwatch time of the last accepted target event, used to detect that the game stopped
    /// presenting.
    /// </summary>
    private long _lastWallTick;

    private readonly object _sessionLock = new();
    /// <summary>
    /// A value above 0 means recording; it is written under the lock but read lock-free as a quick
    /// filter in OnEventRecord.
    /// </summary>
    private int _sessionPid;
    private string _sessionProcessName = string.Empty;
    private string _sessionGameName = string.Empty;
    private string _sessionExeName = string.Empty;
    private string _sessionPreset = string.Empty;
    private string _sessionEngine = string.Empty;
    private DateTime _sessionStartedAt;
    /// <summary>
    /// Stored as float to halve the memory of long sessions.
    /// </summary>
    private readonly List<float> _sessionFrameTimesMs = new();
    /// <summary>
    /// Timestamp of the first session event; timeline seconds are counted from it.
    /// </summary>
    private long _sessionStartEventTick;
    private long _sessionLastEventTick;
    private int _sessionTotalFrames;

    // Per-second timeline buckets (captures trends over the whole session).
    private readonly List<double> _bucketFrameTimesMs = new();
    /// <summary>
    /// One point per completed second that had at least 3 samples.
    /// </summary>
    private readonly List<FpsTimelinePoint> _sessionTimeline = new();
    private int _currentBucketSecond;

    public bool IsRunning => _running;
    public bool HasActiveSession => Volatile.Read(ref _sessionPid) > 0;
    public int ActiveSessionPid => Volatile.Read(ref _sessionPid);

    public string ActiveSessionProcessName
    {
        get
        {
            lock (_sessionLock)
            {
                return _sessionProcessName;
            }
        }
    }

    /// <summary>
    /// Swaps the target atomically; live history is cleared only when the PID actually changes, so
    /// intervals from two processes are never mixed, while setting the same PID keeps the running
    /// counter.
    /// </summary>
    public void SetTargetProcessId(int pid)
    {
        var previous = Interlocked.Exchange(ref _targetPid, pid);
        if (previous != pid)
        {
            lock (_frameLock)
            {
                _frameEventTicks.Clear();
                _recentFrameTimes.Clear();
                _lastEventTick = 0;
                _lastWallTick = 0;
            }
        }
    }

    /// <summary>
    /// Ignores non-positive PIDs and the PID already being recorded; a different PID replaces the
    /// active session and discards its data without producing a summary.
    /// </summary>
    public void BeginSession(string gameName, string executableName, string processName, string presetName, string engineName, int pid)
    {
        if (pid <= 0)
        {
            return;
        }

        lock (_sessionLock)
        {
            if (_sessionPid == pid)
            {
                return; // Already recording this process
            }

            _sessionGameName = gameName;
            _sessionExeName = executableName;
            _sessionProcessName = processName;
            _sessionPreset = presetName;
            _sessionEngine = engineName;
            _sessionStartedAt = DateTime.Now;
            _sessionStartEventTick = 0;
            _sessionLastEventTick = 0;
            _sessionTotalFrames = 0;

            _sessionFrameTimesMs.Clear();
            _bucketFrameTimesMs.Clear();
            _sessionTimeline.Clear();
            _currentBucketSecond = 0;

            // Published last, so the lock-free check in OnEventRecord only starts passing events
            // after the fields are reset; the callback still rechecks under the lock.
            Volatile.Write(ref _sessionPid, pid);
        }

        ExceptionHandler.LogMessage($"[Benchmark] Started session recording for {gameName} (PID {pid}).");
    }

    /// <summary>
    /// Returns null when no session is active or the samples are too few; otherwise it snapshots
    /// the data under the lock and computes statistics outside it, so the trace thread is not held
    /// up.
    /// </summary>
    public FpsSessionSummary? EndSession()
    {
        var endTime = DateTime.Now;

        List<float> frameTimesMs;
        List<FpsTimelinePoint> timeline;
        string game, exe, preset, engine;
        DateTime started;
        int totalFrames;

        lock (_sessionLock)
        {
            if (_sessionPid <= 0)
            {
                return null;
            }

            // Clearing the PID first makes later events skip the session, and the flush adds the
            // partial last second to the timeline.
            Volatile.Write(ref _sessionPid, 0);
            FlushCurrentTimelineBucketLocked();

            game = _sessionGameName;
            exe = _sessionExeName;
            preset = _sessionPreset;
            engine = _sessionEngine;
            started = _sessionStartedAt;
            totalFrames = _sessionTotalFrames;
            frameTimesMs = new List<float>(_sessionFrameTimesMs);
            timeline = new List<FpsTimelinePoint>(_sessionTimeline);

            _sessionProcessName = string.Empty;
            _sessionFrameTimesMs.Clear();
            _bucketFrameTimesMs.Clear();
            _sessionTimeline.Clear();
            _sessionStartEventTick = 0;
            _sessionLastEventTick = 0;
            _sessionTotalFrames = 0;
        }

        // Duration uses wall-clock DateTime rather than event timestamps.
        var duration = endTime - started;

        // Need enough samples for credible percentiles.
        if (frameTimesMs.Count < 60 || duration.TotalSeconds < 5)
        {
            ExceptionHandler.LogMessage($"[Benchmark] Skipped report for {game}: {frameTimesMs.Count} frame samples over {duration.TotalSeconds:F1}s.");
            return null;
        }

        double sumMs = 0;
        int stutter33 = 0;
        int severe50 = 0;
        int underEightMs = 0;
        int eightToSixteen = 0;
        int sixteenToThirtyThree = 0;
        int overThirtyThree = 0;

        for (var i = 0; i < frameTimesMs.Count; i++)
        {
            var ft = frameTimesMs[i];
            sumMs += ft;

            // The bounds are the frame times of 120, 60 and 30 fps (1000 / 8.333 ≈ 120); every
            // sample of 33.333 ms or more also counts as stutter, and 50 ms or more as severe.
            if (ft < 8.333f) underEightMs++;
            else if (ft < 16.667f) eightToSixteen++;
            else if (ft < 33.333f) sixteenToThirtyThree++;
            else { overThirtyThree++; stutter33++; if (ft >= 50f) severe50++; }
        }

        // Percentiles require a sorted copy (this runs once per session, off the hot path).
        frameTimesMs.Sort();
        var n = frameTimesMs.Count;
        var avgMs = sumMs / n;
        // For even counts this takes the upper middle sample: n = 100 gives index 50.
        var medianMs = frameTimesMs[n / 2];
        var minMs = frameTimesMs[0];
        var maxMs = frameTimesMs[n - 1];
        // n = 1000 gives index 990, the tenth slowest frame; the Math.Min clamp keeps the index
        // inside the list.
        var p99Ms = frameTimesMs[Math.Min(n - 1, (int)(n * 0.99))];

        // "1% low" = average FPS over the slowest 1% of frames (the worst-frame tail).
        var onePercentLow = CalculateLowPercentileFps(frameTimesMs, 0.01);
        // With n = 1000 this averages just ceil(1) = 1 sample, the single slowest frame.
        var pointOnePercentLow = CalculateLowPercentileFps(frameTimesMs, 0.001);

        // MinFps is computed from the maximum frame time and MaxFps from the minimum, and the
        // timeline is reduced to at most 180 points.
        return new FpsSessionSummary
        {
            GameName = game,
            ExecutableName = exe,
            PresetName = preset,
            EngineName = engine,
            StartedAt = started,
            EndedAt = endTime,
            Duration = duration,
            TotalFrames = totalFrames,

            AvgFps = avgMs > 0 ? 1000.0 / avgMs : 0,
            MedianFps = medianMs > 0 ? 1000.0 / medianMs : 0,
            OnePercentLowFps = onePercentLow,
            PointOnePercentLowFps = pointOnePercentLow,
            MinFps = maxMs > 0 ? 1000.0 / maxMs : 0,
            MaxFps = minMs > 0 ? 1000.0 / minMs : 0,

            AvgFrameTimeMs = avgMs,
            P99FrameTimeMs = p99Ms,
            MaxFrameTimeMs = maxMs,
            StutterFrames33Ms = stutter33,
            SevereStutterFrames50Ms = severe50,

            PctUnder8_3Ms = underEightMs * 100.0 / n,
            Pct8_3To16_7Ms = eightToSixteen * 100.0 / n,
            Pct16_7To33_3Ms = sixteenToThirtyThree * 100.0 / n,
            PctOver33_3Ms = overThirtyThree * 100.0 / n,

            Timeline = DownsampleTimeline(timeline, 180)
        };
    }

    /// <summary>
    /// Same data as GetDetailedStats without the 1% low.
    /// </summary>
    public (int fps, double lastMs) GetCurrentStats()
    {
        var (fps, lastMs, _) = GetDetailedStats();
        return (fps, lastMs);
    }

    /// <summary>
    /// Real-time stats straight from the ETW frame-event stream.
    /// The 1% low is computed over the most recent ~10 s of frames.
    /// </summary>
    public (int fpsLastSecond, double lastFrameTimeMs, int onePercentLowFps) GetDetailedStats()
    {
        // Staleness is judged by wall time since the last accepted event, while windows are
        // trimmed against the newest event timestamp, so both windows end at the newest event
        // rather than at the current time.
        var wallTick = Stopwatch.GetTimestamp();
        var freq = Stopwatch.Frequency;
        var staleTicks = freq * 2;          // 2 s without events  → no game / game closed
        var windowTicks = freq * 10;        // ~10 s window for 1% low

        int fps;
        double lastMs;
        double[]? sortedRecentMs = null;

        lock (_frameLock)
        {
            // No event yet, or over 2 s of silence, clears the queues and reports zeros, so a
            // closed game drops to 0 instead of freezing on its last value.
            if (_lastWallTick == 0 || wallTick - _lastWallTick > staleTicks)
            {
                _frameEventTicks.Clear();
                _recentFrameTimes.Clear();
                return (0, 0, 0);
            }

            var latestTick = _lastEventTick;

            // Drop events older than one second for the FPS counter.
            while (_frameEventTicks.Count > 0 && latestTick - _frameEventTicks.Peek() > freq)
            {
                _frameEventTicks.Dequeue();
            }

            // Drop frame samples older than the 1% window.
            while (_recentFrameTimes.Count > 0 && latestTick - _recentFrameTimes.Peek().eventTick > windowTicks)
            {
                _recentFrameTimes.Dequeue();
            }

            // Counts events no more than one second older than the newest, the newest included:
            // 144 queued timestamps give 144 fps.
            fps = _frameEventTicks.Count;
            if (fps == 0)
            {
                return (0, 0, 0);
            }

            // Values are copied under the lock and sorted after it is released, keeping the
            // critical section short for the trace thread.
            if (_recentFrameTimes.Count >= 10)
            {
                sortedRecentMs = new double[_recentFrameTimes.Count];
                var idx = 0;
                foreach (var sample in _recentFrameTimes)
                {
                    sortedRecentMs[idx++] = sample.frameTimeMs;
                }
            }
        }

        // Average frame time over the last second, not the latest interval: 120 fps gives 8.33 ms.
        lastMs = 1000.0 / fps;

        var onePercentLow = 0;
        if (sortedRecentMs is { Length: >= 10 })
        {
            Array.Sort(sortedRecentMs);
            // Averages the slowest ceil(1%) of the window, at least one sample: 600 samples give
            // the 6 slowest.
            var count = Math.Max(1, (int)Math.Ceiling(sortedRecentMs.Length * 0.01));
            double sum = 0;
            for (var i = sortedRecentMs.Length - count; i < sortedRecentMs.Length; i++)
            {
                sum += sortedRecentMs[i];
            }

            var avgMs = sum / count;
            if (avgMs > 0)
            {
                // Clamped to the current FPS so the 1% low never reads higher than the counter.
                onePercentLow = Math.Min(fps, (int)Math.Round(1000.0 / avgMs));
            }
        }

        return (fps, lastMs, onePercentLow);
    }

    /// <summary>
    /// Returns true at once if already running; otherwise it must start the session, enable
    /// providers, open the consumer and then start the thread, in that order, and it calls Stop on
    /// any failure so nothing is left half open.
    /// </summary>
    public bool Start()
    {
        if (_running)
        {
            return true;
        }

        try
        {
            // StartTraceW fails when a session with this name exists, so any such session is
            // stopped first.
            StopExistingSession();

            // The properties buffer is only needed for the StartTraceW call and is freed whether
            // it succeeds or fails.
            var props = AllocateTraceProperties(out var totalSize);
            try
            {
                var status = StartTraceW(out _sessionHandle, SessionName, props);
                if (status != 0)
                {
                    // A non-zero status is a Win32 error code; Start reports failure without
                    // opening a consumer.
                    ExceptionHandler.LogMessage($"[FPS] StartTraceW failed with error {status} (Admin privileges required).");
                    return false;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(props);
            }

            var dxgi = DxgiProviderGuid;
            var d3d9 = D3D9ProviderGuid;
            // Enables each provider at information level with every keyword bit set; the return
            // codes are not inspected, so a provider that does not enable simply produces no
            // events.
            EnableTraceEx2(_sessionHandle, ref dxgi, EVENT_CONTROL_CODE_ENABLE_PROVIDER, TRACE_LEVEL_INFORMATION,
                0xFFFFFFFFFFFFFFFF, 0, 0, IntPtr.Zero);
            EnableTraceEx2(_sessionHandle, ref d3d9, EVENT_CONTROL_CODE_ENABLE_PROVIDER, TRACE_LEVEL_INFORMATION,
                0xFFFFFFFFFFFFFFFF, 0, 0, IntPtr.Zero);

            // Stored in a field before the delegate is marshaled into the logfile struct, so it
            // outlives both OpenTraceW and ProcessTrace.
            _callbackPin = OnEventRecord;
            // Raw timestamps stay in the performance-counter units that ClientContext 1 asks for,
            // the units of Stopwatch, instead of being converted to system time.
            var logFile = new EVENT_TRACE_LOGFILEW
            {
                LoggerName = SessionName,
                ProcessTraceMode = PROCESS_TRACE_MODE_REAL_TIME | PROCESS_TRACE_MODE_EVENT_RECORD | PROCESS_TRACE_MODE_RAW_TIMESTAMP,
                EventRecordCallback = _callbackPin
            };

            // On failure Stop also stops the session started above.
            _traceHandle = OpenTraceW(ref logFile);
            if (_traceHandle == InvalidTraceHandle)
            {
                Stop();
                return false;
            }

            // Set before the thread starts, because OnEventRecord drops every event while _running
            // is false.
            _running = true;
            // ProcessTrace blocks until the trace ends, so it gets its own background thread that
            // will not keep the process alive.
            _traceThread = new Thread(TraceLoop)
            {
                IsBackground = true,
                Name = "Optimizer_FpsMonitor"
            };
            _traceThread.Start();

            return true;
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
            Stop();
            return false;
        }
    }

    /// <summary>
    /// Runs until ProcessTrace returns, for instance after Stop closes the handle or stops the
    /// session; clearing _running afterwards lets IsRunning report the end and lets Start begin
    /// again.
    /// </summary>
    private void TraceLoop()
    {
        try
        {
            ProcessTrace(new[] { _traceHandle }, 1, IntPtr.Zero, IntPtr.Zero);
        }
        catch (Exception ex)
        {
            ExceptionHandler.LogError(ex);
        }
        finally
        {
            _running = false;
        }
    }

    /// <summary>
    /// Called on the trace thread for every event of the session; it filters cheaply by PID and
    /// provider/event id before taking any lock.
    /// </summary>
    private void OnEventRecord(ref EVENT_RECORD record)
    {
        if (!_running)
        {
            return;
        }

        var pid = record.EventHeader.ProcessId;
        var targetPid = Volatile.Read(ref _targetPid);
        var sessionPid = Volatile.Read(ref _sessionPid);

        // One process can be both target and session, in which case both stores are updated from
        // the same event.
        var trackingTarget = targetPid > 0 && pid == targetPid;
        var trackingSession = sessionPid > 0 && pid == sessionPid;

        if (!trackingTarget && !trackingSession)
        {
            return;
        }

        var id = record.EventHeader.EventDescriptor.Id;
        var providerId = record.EventHeader.ProviderId;

        // Only these provider and event-id pairs count as frames; all other events from the same
        // process are ignored.
        var isPresentEvent =
            (providerId == DxgiProviderGuid && (id == 42 || id == 55))
            || (providerId == D3D9ProviderGuid && id == 1);

        if (!isPresentEvent)
        {
            return;
        }

        var wallTick = Stopwatch.GetTimestamp();
        // With raw timestamps the value is in performance-counter ticks; a zero timestamp falls
        // back to the Stopwatch time of arrival.
        var eventTick = record.EventHeader.TimeStamp > 0 ? record.EventHeader.TimeStamp : wallTick;
        // Event ticks are assumed to share Stopwatch.Frequency: at 10,000,000 ticks per second one
        // tick is 0.0001 ms.
        var msPerTick = 1000.0 / Stopwatch.Frequency;

        if (trackingTarget)
        {
            lock (_frameLock)
            {
                // The first event only seeds _lastEventTick, and equal or older timestamps produce
                // no interval.
                if (_lastEventTick > 0 && eventTick > _lastEventTick)
                {
                    var frameTimeMs = (eventTick - _lastEventTick) * msPerTick;
                    // Intervals under 0.25 ms (above 4000 fps) or over 1 s are kept out of the
                    // statistics, yet the event still counts toward the FPS queue.
                    if (frameTimeMs >= 0.25 && frameTimeMs <= 1000.0)
                    {
                        _recentFrameTimes.Enqueue((eventTick, frameTimeMs));
                    }
                }

                _frameEventTicks.Enqueue(eventTick);

                // Moves only forward, so an out-of-order event cannot pull the trim anchor
                // backwards.
                if (eventTick > _lastEventTick)
                {
                    _lastEventTick = eventTick;
                }

                _lastWallTick = wallTick;
            }
        }

        if (trackingSession)
        {
            lock (_sessionLock)
            {
                // Rechecked under the lock because EndSession or BeginSession may have changed the
                // session since the lock-free read.
                if (_sessionPid <= 0 || pid != _sessionPid)
                {
                    return;
                }

                _sessionTotalFrames++;

                if (_sessionStartEventTick == 0)
                {
                    _sessionStartEventTick = eventTick;
                }

                if (_sessionLastEventTick > 0 && eventTick > _sessionLastEventTick)
                {
                    var frameTimeMs = (eventTick - _sessionLastEventTick) * msPerTick;
                    if (frameTimeMs >= 0.25 && frameTimeMs <= 1000.0)
                    {
                        if (_sessionFrameTimesMs.Count < MaxStoredSessionFrames)
                        {
                            _sessionFrameTimesMs.Add((float)frameTimeMs);
                        }

                        // Whole seconds since the first session event, by integer division: an
                        // event 2.7 s in goes to bucket 2.
                        var bucketSecond = (int)Math.Max(0, (eventTick - _sessionStartEventTick) / Stopwatch.Frequency);
                        // Entering a later second closes the current bucket; seconds with no
                        // events get no timeline point.
                        if (bucketSecond > _currentBucketSecond)
                        {
                            FlushCurrentTimelineBucketLocked();
                            _currentBucketSecond = bucketSecond;
                        }

                        _bucketFrameTimesMs.Add(frameTimeMs);
                    }
                }

                if (eventTick > _sessionLastEventTick)
                {
                    _sessionLastEventTick = eventTick;
                }
            }
        }
    }

    /// <summary>
    /// The caller must hold _sessionLock. Buckets with fewer than 3 samples are dropped; otherwise
    /// the bucket becomes one point with average FPS and a 1% low.
    /// </summary>
    private void FlushCurrentTimelineBucketLocked()
    {
        if (_bucketFrameTimesMs.Count < 3)
        {
            _bucketFrameTimesMs.Clear();
            return;
        }

        double sum = 0;
        for (var i = 0; i < _bucketFrameTimesMs.Count; i++)
        {
            sum += _bucketFrameTimesMs[i];
        }

        var avgMs = sum / _bucketFrameTimesMs.Count;
        _bucketFrameTimesMs.Sort();
        // At a typical per-second count, for example 60 samples, ceil(0.6) = 1, so the bucket's 1%
        // low is its single slowest frame.
        var count = Math.Max(1, (int)Math.Ceiling(_bucketFrameTimesMs.Count * 0.01));
        double lowSum = 0;
        for (var i = _bucketFrameTimesMs.Count - count; i < _bucketFrameTimesMs.Count; i++)
        {
            lowSum += _bucketFrameTimesMs[i];
        }

        var lowAvgMs = lowSum / count;

        _sessionTimeline.Add(new FpsTimelinePoint
        {
            ElapsedSeconds = _currentBucketSecond,
            AvgFps = avgMs > 0 ? 1000.0 / avgMs : 0,
            OnePercentLowFps = lowAvgMs > 0 ? 1000.0 / lowAvgMs : 0
        });

        _bucketFrameTimesMs.Clear();
    }

    /// <summary>
    /// Expects an ascending list and averages its slowest ceil(n × fraction) samples, at least one:
    /// n = 1000, fraction 0.01 gives 10 samples, and an average of 25 ms returns 40 fps.
    /// </summary>
    private static double CalculateLowPercentileFps(List<float> sortedAscendingMs, double fraction)
    {
        if (sortedAscendingMs.Count == 0)
        {
            return 0;
        }

        var count = Math.Max(1, (int)Math.Ceiling(sortedAscendingMs.Count * fraction));
        double sum = 0;
        for (var i = sortedAscendingMs.Count - count; i < sortedAscendingMs.Count; i++)
        {
            sum += sortedAscendingMs[i];
        }

        var avgMs = sum / count;
        return avgMs > 0 ? 1000.0 / avgMs : 0;
    }

    /// <summary>
    /// Returns the source list itself when it is short enough. Otherwise it splits it into
    /// maxPoints groups with a fractional stride: 450 points into 180 gives 2.5, so groups [0,2),
    /// [2,5), [5,7) and so on.
    /// </summary>
    private static List<FpsTimelinePoint> DownsampleTimeline(List<FpsTimelinePoint> source, int maxPoints)
    {
        if (source.Count <= maxPoints)
        {
            return source;
        }

        var result = new List<FpsTimelinePoint>(maxPoints);

        // Average each avgFps group, and keep the minimum onePercentLow within each group.
        var bucketsPerPoint = (double)source.Count / maxPoints;
        for (var i = 0; i < maxPoints; i++)
        {
            var start = (int)(i * bucketsPerPoint);
            var end = Math.Min(source.Count, (int)((i + 1) * bucketsPerPoint));
            if (end <= start)
            {
                end = Math.Min(source.Count, start + 1);
            }

            double avgSum = 0;
            double lowMin = double.MaxValue;
            // Each merged point is labeled with the second of its first member.
            var second = source[start].ElapsedSeconds;

            for (var j = start; j < end; j++)
            {
                avgSum += source[j].AvgFps;
                if (source[j].OnePercentLowFps < lowMin)
                {
                    lowMin = source[j].OnePercentLowFps;
                }
            }

            result.Add(new FpsTimelinePoint
            {
                ElapsedSeconds = second,
                AvgFps = avgSum / (end - start),
                OnePercentLowFps = lowMin == double.MaxValue ? 0 : lowMin
            });
        }

        return result;
    }

    /// <summary>
    /// Clears the flag and session PID first so in-flight callbacks drop their events. It then
    /// closes the consumer, stops the session by name, waits up to 500 ms for the thread and resets
    /// the live counters; session data is discarded without a summary.
    /// </summary>
    public void Stop()
    {
        _running = false;
        Volatile.Write(ref _sessionPid, 0);

        if (_traceHandle != InvalidTraceHandle)
        {
            try { CloseTrace(_traceHandle); } catch { }
            _traceHandle = InvalidTraceHandle;
        }

        if (_sessionHandle != 0)
        {
            StopExistingSession();
            _sessionHandle = 0;
        }

        if (_traceThread != null && _traceThread.IsAlive)
        {
            // The thread reference is released even if the thread has not finished within the
            // timeout.
            _traceThread.Join(500);
            _traceThread = null;
        }

        lock (_frameLock)
        {
            _frameEventTicks.Clear();
            _recentFrameTimes.Clear();
            _lastEventTick = 0;
            _lastWallTick = 0;
        }
    }

    public void Dispose()
    {
        Stop();
    }

    /// <summary>
    /// Stops the session by name with a zero handle, so it also reaches sessions this instance did
    /// not start; the status is ignored and exceptions are swallowed, making it harmless when no
    /// session exists.
    /// </summary>
    private static void StopExistingSession()
    {
        var props = AllocateTraceProperties(out _);
        try
        {
            ControlTraceW(0, SessionName, props, EVENT_TRACE_CONTROL_STOP);
        }
        catch { }
        finally
        {
            Marshal.FreeHGlobal(props);
        }
    }

    /// <summary>
    /// Returns a zeroed buffer holding EVENT_TRACE_PROPERTIES plus 1024 spare bytes, where
    /// LoggerNameOffset points just past the struct; the caller must free it with
    /// Marshal.FreeHGlobal.
    /// </summary>
    private static IntPtr AllocateTraceProperties(out uint totalSize)
    {
        var size = Marshal.SizeOf<EVENT_TRACE_PROPERTIES>();
        totalSize = (uint)(size + 1024);

        var ptr = Marshal.AllocHGlobal((int)totalSize);
        // AllocHGlobal does not zero memory, so a zero array is copied over the buffer before the
        // struct is written.
        Marshal.Copy(new byte[totalSize], 0, ptr, (int)totalSize);

        // Real-time mode with no log file (LogFileNameOffset 0); ClientContext 1 selects the clock
        // that the raw timestamps use.
        var props = new EVENT_TRACE_PROPERTIES
        {
            Wnode = new WNODE_HEADER
            {
                BufferSize = totalSize,
                Flags = WNODE_FLAG_TRACED_GUID,
                ClientContext = 1
            },
            BufferSize = 64,
            MinimumBuffers = 2,
            MaximumBuffers = 16,
            LogFileMode = EVENT_TRACE_REAL_TIME_MODE,
            FlushTimer = 1,
            LoggerNameOffset = (uint)size,
            LogFileNameOffset = 0
        };

        // Passes false because the fresh buffer holds no earlier structure whose contents would
        // need releasing.
        Marshal.StructureToPtr(props, ptr, false);
        return ptr;
    }

    /// <summary>
    /// These structs mirror native ETW layouts field for field, so their order and types decide the
    /// offsets the callback reads.
    /// </summary>
    private struct ETW_BUFFER_CONTEXT
    {
        public ushort ProcessorNumber;
        public byte Alignment;
        public byte LoggerId;
    }

    private struct EVENT_DESCRIPTOR
    {
        public ushort Id;
        public byte Version;
        public byte Channel;
        public byte Level;
        public byte Opcode;
        public ushort Task;
        public ulong Keyword;
    }

    /// <summary>
    /// Only ProcessId, TimeStamp, ProviderId and the descriptor Id are read.
    /// </summary>
    private struct EVENT_HEADER
    {
        public ushort Size;
        public ushort HeaderType;
        public ushort Flags;
        public ushort EventProperty;
        public uint ThreadId;
        public uint ProcessId;
        public long TimeStamp;
        public Guid ProviderId;
        public EVENT_DESCRIPTOR EventDescriptor;
        public ulong ProcessorTime;
        public Guid ActivityId;
    }

    /// <summary>
    /// Passed by reference to the callback, so its fields are read in place from native memory.
    /// </summary>
    private struct EVENT_RECORD
    {
        public EVENT_HEADER EventHeader;
        public ETW_BUFFER_CONTEXT BufferContext;
        public ushort ExtendedDataCount;
        public ushort UserDataLength;
        public IntPtr ExtendedData;
        public IntPtr UserData;
        public IntPtr UserContext;
    }

    private struct EVENT_TRACE
    {
        public EVENT_TRACE_HEADER Header;
        public uint InstanceId;
        public uint ParentInstanceId;
        public Guid ParentGuid;
        public IntPtr MofData;
        public uint MofLength;
        public uint ClientContext;
    }

    private struct EVENT_TRACE_HEADER
    {
        public ushort Size;
        public ushort FieldTypeFlags;
        public uint Version;
        public uint ThreadId;
        public uint ProcessId;
        public long TimeStamp;
        public Guid Guid;
        public uint KernelTime;
        public uint UserTime;
    }

    /// <summary>
    /// The delegate field is marshaled as a native function pointer for the per-event callback.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct EVENT_TRACE_LOGFILEW
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string? LogFileName;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string? LoggerName;

        public long CurrentTime;
        public uint BuffersRead;
        public uint ProcessTraceMode;
        public EVENT_TRACE CurrentEvent;
        public TRACE_LOGFILE_HEADER LogfileHeader;
        public IntPtr BufferCallback;
        public uint BufferSize;
        public uint Filled;
        public uint EventsLost;
        public EventRecordCallbackDelegate? EventRecordCallback;
        public uint IsKernelTrace;
        public IntPtr Context;
    }

    private struct EVENT_TRACE_PROPERTIES
    {
        public WNODE_HEADER Wnode;
        public uint BufferSize;
        public uint MinimumBuffers;
        public uint MaximumBuffers;
        public uint MaximumFileSize;
        public uint LogFileMode;
        public uint FlushTimer;
        public uint EnableFlags;
        public int AgeLimit;
        public uint NumberOfBuffers;
        public uint FreeBuffers;
        public uint EventsLost;
        public uint BuffersWritten;
        public uint LogBuffersLost;
        public uint RealTimeBuffersLost;
        public IntPtr LoggerThreadId;
        public uint LogFileNameOffset;
        public uint LoggerNameOffset;
    }

    /// <summary>
    /// Signature of the per-event callback given to OpenTraceW.
    /// </summary>
    private delegate void EventRecordCallbackDelegate(ref EVENT_RECORD eventRecord);

    private struct SYSTEMTIME
    {
        public ushort Year;
        public ushort Month;
        public ushort DayOfWeek;
        public ushort Day;
        public ushort Hour;
        public ushort Minute;
        public ushort Second;
        public ushort Milliseconds;
    }

    /// <summary>
    /// Needed only so TRACE_LOGFILE_HEADER has the native size; each name is a fixed inline array
    /// of 32 UTF-16 characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct TIME_ZONE_INFORMATION
    {
        public int Bias;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string? StandardName;

        public SYSTEMTIME StandardDate;
        public int StandardBias;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string? DaylightName;

        public SYSTEMTIME DaylightDate;
        public int DaylightBias;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct TRACE_LOGFILE_HEADER
    {
        public uint BufferSize;
        public uint Version;
        public uint ProviderVersion;
        public uint NumberOfProcessors;
        public long EndTime;
        public uint TimerResolution;
        public uint MaximumFileSize;
        public uint LogFileMode;
        public uint BuffersWritten;
        public Guid LogInstanceGuid;
        public IntPtr LoggerName;
        public IntPtr LogFileName;
        public TIME_ZONE_INFORMATION TimeZone;
        public long BootTime;
        public long PerfFreq;
        public long StartTime;
        public uint ReservedFlags;
        public uint BuffersLost;
    }

    /// <summary>
    /// Header of the properties block; its BufferSize must cover the whole allocation, including
    /// the name area.
    /// </summary>
    private struct WNODE_HEADER
    {
        public uint BufferSize;
        public uint ProviderId;
        public ulong HistoricalContext;
        public long TimeStamp;
        public Guid Guid;
        public uint ClientContext;
        public uint Flags;
    }

    /// <summary>
    /// These imports return Win32 error codes, 0 meaning success, except OpenTraceW, which returns
    /// a handle.
    /// </summary>
    [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
    private static extern uint StartTraceW(out ulong sessionHandle, string sessionName, IntPtr properties);

    [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
    private static extern uint ControlTraceW(ulong sessionHandle, string sessionName, IntPtr properties, uint controlCode);

    [DllImport("advapi32.dll")]
    private static extern uint EnableTraceEx2(
        ulong traceHandle,
        ref Guid providerId,
        uint controlCode,
        byte level,
        ulong matchAnyKeyword,
        ulong matchAllKeyword,
        uint timeout,
        IntPtr enableParameters);

    [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
    private static extern ulong OpenTraceW(ref EVENT_TRACE_LOGFILEW logFile);

    /// <summary>
    /// Blocks the calling thread and calls the event callback until the trace is closed or stopped.
    /// </summary>
    [DllImport("advapi32.dll")]
    private static extern uint ProcessTrace(ulong[] handleArray, uint handleCount, IntPtr startTime, IntPtr endTime);

    [DllImport("advapi32.dll")]
    private static extern uint CloseTrace(ulong traceHandle);
}
