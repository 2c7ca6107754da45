/*
 * Runs a one-shot countdown in seconds and then calls a finished or cancelled callback. All three
 * private events share one handler, TimerHandler, which branches on the state in the event args.
 * StartTimer's handler waits out the delay, and a cancel counter tells it whether a cancel
 * happened meanwhile. InitializeTimer must run before StartTimer; otherwise no handler is
 * subscribed and nothing happens.
 */
using System;
using System.Threading.Tasks;

namespace TalraNix.Core.Classes
{
    public class TimerEventArgs : EventArgs
    {
        public TimerState State { get; set; }

        /// <summary>
        /// Read only for the Started state.
        /// </summary>
        public int Seconds { get; set; }

        public TimerEventArgs()
        {
        }
    }

    public class Timer
    {
        private bool _isCanceled = false;
        /// <summary>
        /// Incremented on every cancel, and a running countdown compares it with the value it
        /// captured. Example: start with 5 s, cancel at 2 s (0→1), then restart. The first
        /// countdown sees 1≠0 and stays silent, while the second one fires.
        /// </summary>
        private int _cancelCount = 0;
        private Action _cancelledDelegate;
        private Action _finishedDelegate;
        private event EventHandler<TimerEventArgs> HasStarted;
        private event EventHandler<TimerEventArgs> HasCancelled;
        private event EventHandler<TimerEventArgs> HasFinished;

        /// <summary>
        /// Each call adds another subscription, so calling it twice runs each callback twice per
        /// event until TerminateTimer has been called as many times.
        /// </summary>
        public void InitializeTimer(Action finishedDelegate = null, Action cancelledDelegate = null)
        {
            this._finishedDelegate = finishedDelegate;
            this._cancelledDelegate = cancelledDelegate;
            HasCancelled += TimerHandler;
            HasFinished += TimerHandler;
            HasStarted += TimerHandler;
        }

        public void StartTimer(int seconds)
        {
            this._isCanceled = false;
            HasStarted?.Invoke(null, new TimerEventArgs { State = TimerState.Started, Seconds = seconds });
        }

        public void TerminateTimer()
        {
            HasCancelled -= TimerHandler;
            HasFinished -= TimerHandler;
            HasStarted -= TimerHandler;
        }

        public void CancelTimer()
        {
            this._isCanceled = true;
            this._cancelCount++;
            // Raised through HasFinished, but the Cancelled state makes the shared handler run the
            // cancelled callback.
            HasFinished?.Invoke(null, new TimerEventArgs { State = TimerState.Cancelled });
        }

        public void FinishTimer()
        {
            // Changes neither the flag nor the counter, so a countdown still pending will fire the
            // finished callback a second time.
            HasFinished?.Invoke(null, new TimerEventArgs { State = TimerState.Finished });
        }

        async void TimerHandler(object sender, TimerEventArgs args)
        {
            switch (args.State)
            {
                case TimerState.Started:
                    try
                    {
                        var cancelCount = _cancelCount;
                        // A negative Seconds makes Task.Delay throw; the empty catch swallows it
                        // and nothing fires.
                        await Task.Delay(args.Seconds * 1000);
                        if (!_isCanceled && cancelCount == _cancelCount)
                        {
                            HasFinished?.Invoke(null, new TimerEventArgs { State = TimerState.Finished });
                        }
                    }
                    catch { }
                    break;
                case TimerState.Cancelled:
                    if (_cancelledDelegate != null)
                    {
                        _cancelledDelegate();
                    }
                    break;
                case TimerState.Finished:
                    if (_finishedDelegate != null)
                    {
                        _finishedDelegate();
                    }
                    break;
            }
        }
    }

    public enum TimerState
    {
        Started,
        Cancelled,
        Finished
    }
}
