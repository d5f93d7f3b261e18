/*
 * Base for polling services: OnStart calls PerformStart, then starts a timer whose handler runs
 * PerformWork under a lock on the instance. The timer stays stopped while each handler runs, so
 * passes never overlap, and it restarts afterwards. Stop and shutdown set a stop flag, halt the
 * timer and take the same lock, so resource disposal waits for any pass in progress.
 */
using System;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using log4net;
using Timer=System.Timers.Timer;

namespace DependDB.Receiver.Service
{
    public abstract class ReceiverServiceBase : ServiceBase
    {
        private static readonly ILog s_log = LogManager.GetLogger(typeof(ReceiverServiceBase));

        private bool _disposed;
        /// <summary>
        /// Set by PerformStop and read under the lock in Timer_Elapsed. Once it is true, the
        /// handler exits without restarting the timer.
        /// </summary>
        private bool _stopRequest;
        private Timer _timer;

        protected abstract Int32 PollingIntervalInMilliseconds { get; }

        protected abstract Boolean PerformWork();

        protected ReceiverServiceBase()
        {
            AutoLog = false;
            CanShutdown = true;
            CanStop = true;
            CanPauseAndContinue = false;
            CanHandlePowerEvent = false;
            CanHandleSessionChangeEvent = false;
        }

        protected sealed override void Dispose(Boolean disposing)
        {
            base.Dispose(disposing);

            // Through this path, DisposeResources runs at most once, and only for explicit
            // disposal.
            if (!_disposed)
            {
                if (disposing)
                {
                    DisposeResources();
                }
            }

            _disposed = true;
        }

        protected virtual void PerformStart()
        {
        }

        protected sealed override void OnStart(String[] args)
        {
            base.OnStart(args);

            try
            {
                // Must come before reading PollingIntervalInMilliseconds, because derived classes
                // may compute it from state loaded here.
                PerformStart();

                _timer = new Timer(PollingIntervalInMilliseconds);
                _timer.Elapsed += Timer_Elapsed;
                _timer.Start();
            }
            catch (Exception ex)
            {
                s_log.Error("OnStart: Service failed to start due to the following error:", ex);

                throw;
            }

            s_log.Info("OnStart: Service started successfully.");
        }

        protected sealed override void OnStop()
        {
            base.OnStop();

            PerformStop();

            s_log.Info("OnStop: Service stopped successfully.");
        }

        protected sealed override void OnShutdown()
        {
            base.OnShutdown();

            PerformStop();

            s_log.Info("OnShutdown: Service stopped successfully, because of a system shutdown.");
        }

        protected virtual void DisposeResources()
        {
        }

        private void PerformStop()
        {
            try
            {
                _stopRequest = true;

                if (_timer != null)
                {
                    _timer.Stop();
                }

                // Taking the lock blocks until a running PerformWork finishes, so resources are
                // not disposed mid-pass.
                Boolean lockTaken = false;

                try
                {
                    Monitor.Enter(this, ref lockTaken);

                    DisposeResources();
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            }
            catch (Exception ex)
            {
                s_log.Error("PerformStop: Service could not stop successfully, because of the following error:", ex);

                throw;
            }
        }

        private void Timer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            // Elapsed keeps firing periodically while the timer runs. Stopping it here keeps a
            // second pass from starting while this one works.
            _timer.Stop();

            Boolean exceptionOccurred;

            do
            {
                Boolean lockTaken = false;

                try
                {
                    Monitor.Enter(this, ref lockTaken);

                    // Returning here leaves the timer stopped, so no further passes occur after a
                    // stop.
                    if (_stopRequest)
                    {
                        return;
                    }

                    try
                    {
                        // A true result repeats the loop at once instead of waiting for the next
                        // interval.
                        exceptionOccurred = PerformWork();
                    }
                    catch (Exception ex)
                    {
                        exceptionOccurred = false;

                        try
                        {
                            s_log.Error("Timer_Elapsed: The following error occurred:", ex);
                        }
                        catch
                        {
                            // If even logging fails, the service stops itself and the timer is not
                            // restarted.
                            Stop();

                            return;
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(this);
                    }
                }
            } while (exceptionOccurred);

            _timer.Start();
        }
    }
}
