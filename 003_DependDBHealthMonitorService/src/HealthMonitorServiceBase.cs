using log4net;
using System;
using System.ServiceProcess;
using System.Threading;

namespace DependDB.HealthMonitor.Service
{
    /// <summary>
    /// Defines the base class for the windows service. Implements common IServiceManager
    /// interfaces.
    /// </summary>
    public abstract class HealthMonitorServiceBase : ServiceBase {
	    static readonly ILog s_log = LogManager.GetLogger(typeof(HealthMonitorServiceBase));

	    bool _disposed;
	    volatile bool _stopRequest;

	    /// <summary>
	    /// PerformWork is called while the service is looping through perform work. It
	    /// is the main work loop, if run as a service.
	    ///
	    /// Returns true on success, false on failure.
	    /// </summary>
	    protected abstract bool PerformWork();

	    /// <summary>
	    /// PerformEnd is called after the service has gracefully completed. If the
	    /// application is shutting down, it will get skipped.
	    /// </summary>
	    protected abstract void PerformEnd();

	    protected HealthMonitorServiceBase()
	    {
		    // Start, stop and shutdown are logged through log4net instead of the event log.
		    AutoLog = false;
		    CanShutdown = true;
		    CanStop = true;
		    CanPauseAndContinue = false;
		    CanHandlePowerEvent = false;
		    CanHandleSessionChangeEvent = false;
	    }

	    /// <summary>
	    /// Do not modify this method. Clean up your resources in DisposeResources() instead.
	    /// </summary>
	    protected sealed override void Dispose(bool disposing)
	    {
		    base.Dispose(disposing);
		    // DisposeResources runs only on the first call with disposing true. _disposed is set
		    // even when disposing is false.
		    if (!_disposed)
		    {
			    if (disposing)
			    {
				    DisposeResources();
			    }
		    }
		    _disposed = true;
	    }

	    /// <summary>
	    /// PerformStart is called when the service starts, before it enters it's work loop.
	    /// This method detects when the service starts, and throws an exception if the service
	    /// has failed to start.
	    /// </summary>
	    protected virtual void PerformStart()
	    {
	    }

	    /// <summary>
	    /// Do not modify this method. It facilitates the common service's OnStart method.
	    /// </summary>
	    protected sealed override void OnStart(string[] args)
	    {
		    base.OnStart(args);
		    try
		    {
			    PerformStart();
			    s_log.Info("OnStart: Service started successfully.");
                // The work runs on a thread of its own, so OnStart returns at once and a stop
                // request can arrive while the queries run.
                new Thread(() => {
                    try {
                        // Runs PerformWork until it returns false or PerformStop sets _stopRequest. Each
                        // pass through the empty loop body is one call to PerformWork.
                        do {} while(!_stopRequest && PerformWork());

                        // The report is sent only when the loop ended by itself, so a stop or a shutdown
                        // skips PerformEnd.
                        if (!_stopRequest) {
                            PerformEnd();
                            // Stop() leads to OnStop, so resources are also disposed after a loop that
                            // finished on its own.
                            Stop();
                        }
                    } catch (Exception e) {
                        s_log.Error("OnStart: The service's work failed due to the following error:", e);
                        Stop();
                    }
                }).Start();
		    }
		    catch (Exception e)
		    {
			    s_log.Error("OnStart: Service failed to start due to the following error:", e);
			    // The error is logged first and then rethrown so ServiceBase still sees the failed
			    // start.
			    throw;
		    }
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

	    /// <summary>
	    /// Requests the work loop to stop and disposes the resources.
	    /// </summary>
	    void PerformStop()
	    {
		    try
		    {
                // Set first so the work loop exits after its current PerformWork call.
                _stopRequest = true;
			    lock (this)
			    {
				    DisposeResources();
			    }
		    }
		    catch (Exception e)
		    {
			    s_log.Error("PerformStop: Service could not stop successfully, because of the following error:", e);
			    throw;
		    }
	    }

	    #region Component Designer generated code

	    void InitializeComponent() {}

	    #endregion

    }
}
