using System.Timers;

/// <summary>
/// Counts whole seconds down on its own thread (System.Timers), so listeners are called off the
/// main thread: a tick each interval with the seconds left, then OnTimerFinish when none are left.
/// </summary>
public class CountdownTimer
{
    public interface TimerInterface
    {
        void OnTimerTick(int secsUntilFinished, string tag);
        void OnTimerFinish(string tag);
    }

    private readonly TimerInterface listener;
    private readonly int totalTime;
    private readonly int intervalSeconds;
    private readonly string tag;
    private readonly Timer timer;
    private readonly object timerLock = new object();
    private int remainingTime;
    private bool isEnded;

    public CountdownTimer(TimerInterface listener, int seconds, int intervalSeconds, string tag)
    {
        this.listener = listener;
        this.totalTime = seconds;
        this.intervalSeconds = intervalSeconds;
        this.tag = tag;
        this.remainingTime = seconds;

        timer = new Timer(intervalSeconds * 1000);
        timer.AutoReset = true;
        timer.Elapsed += OnElapsed;
    }

    public int RemainingTime
    {
        get { lock (timerLock) { return remainingTime; } }
        set { lock (timerLock) { remainingTime = value; } }
    }

    /// <summary>
    /// Starts, or resumes after StopTimer. Does nothing once EndTimer has run.
    /// </summary>
    public void StartTimer()
    {
        lock (timerLock)
        {
            if (!isEnded && remainingTime > 0)
            {
                timer.Start();
            }
        }
    }

    /// <summary>
    /// Pauses; the remaining time is kept for the next StartTimer.
    /// </summary>
    public void StopTimer()
    {
        lock (timerLock)
        {
            timer.Stop();
        }
    }

    /// <summary>
    /// Back to the full time, without starting.
    /// </summary>
    public void ResetTimer()
    {
        lock (timerLock)
        {
            remainingTime = totalTime;
        }
    }

    /// <summary>
    /// Stops for good without calling OnTimerFinish.
    /// </summary>
    public void EndTimer()
    {
        lock (timerLock)
        {
            isEnded = true;
            timer.Stop();
        }
    }

    // Listeners run under the lock, so no tick or finish can arrive after StopTimer or EndTimer
    // has returned.
    private void OnElapsed(object sender, ElapsedEventArgs e)
    {
        lock (timerLock)
        {
            if (isEnded || !timer.Enabled)
            {
                return;
            }

            remainingTime -= intervalSeconds;
            if (remainingTime > 0)
            {
                listener.OnTimerTick(remainingTime, tag);
            }
            else
            {
                remainingTime = 0;
                timer.Stop();
                listener.OnTimerFinish(tag);
            }
        }
    }
}
