/*
 * Runs image scaling on one dedicated thread per instance. submitWork copies the caller's command
 * and sets a ManualResetEvent; the worker copies it again under a lock, scales the source region
 * into the target region bilinearly, and sets _workState back to 0 for waitForWorkDone to see.
 * Only one job can be pending, so work submitted while _workState is 1 or after stopping has begun
 * is dropped. Dispose stops and joins the thread.
 */
using System;
using System.Threading;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace IXVAVIO{
public unsafe class ScalerThread : IDisposable
    {
	private Thread _thread;

	private EventWaitHandle _waitWorkSignal;

	private long _dieThreadCommand;

	private long _workState;

	private ScaleCommand _command;

	public unsafe ScalerThread(string threadId)
	{
		this._thread = null;
		this._waitWorkSignal = new ManualResetEvent(false);
		this._dieThreadCommand = 0L;
		this._workState = 0L;
		this._command = new ScaleCommand();
		ParameterizedThreadStart threadStart = new ParameterizedThreadStart(this.doWork);
		this._thread = new Thread(threadStart);
		this._thread.Name = "Image zoom thread " + threadId;
		this._thread.Priority = ThreadPriority.AboveNormal;
		this._thread.Start(this);
	}
	private void stopThread()
	{
		// The stop flag is set and the work state cleared first, so waitForWorkDone returns and
		// submitWork refuses new jobs; the signal wakes the worker so Join need not wait for the
		// timeout.
		Interlocked.Increment(ref this._dieThreadCommand);
		Interlocked.Exchange(ref this._workState, 0L);
		bool flag = this._thread != null;
		if (flag)
		{
			this._waitWorkSignal.Set();
			this._thread.Join();
			this._thread = null;
		}
		bool flag2 = this._command != null;
		if (flag2)
		{
			this._command.Dispose();
			this._command = null;
		}
	}
	public void submitWork(ScaleCommand scaleCommand)
	{
		bool flag = Interlocked.Read(ref this._workState) == 0L && Interlocked.Read(ref this._dieThreadCommand) == 0L;
		if (flag)
		{
			Interlocked.Exchange(ref this._workState, 1L);
			lock (this._command)
			{
				this._command.copyValuesFrom(scaleCommand);
			}
			this._waitWorkSignal.Set();
		}
	}
	// Waits until the work submitted last is done
	public void waitForWorkDone()
	{
		// Yields with Sleep(0) rather than blocking, and returns once the worker or stopThread
		// sets the state to 0.
		while (Interlocked.Read(ref this._workState) != 0L)
		{
			Thread.Sleep(0);
		}
	}
	private unsafe void doWork(object param)
	{
		ScaleCommand scaleCommand = new ScaleCommand();
		while (true)
		{
			// The 500 ms timeout lets the loop notice a stop request even when no signal arrives.
			bool signaled = this._waitWorkSignal.WaitOne(500);
			if (signaled)
			{
				this._waitWorkSignal.Reset();
				// A wake-up without a stop request must have a pending job; otherwise the worker
				// throws.
				bool illegalState = Interlocked.Read(ref this._dieThreadCommand) == 0L && Interlocked.Read(ref this._workState) != 1L;
				if (illegalState)
				{
					throw new Exception("Error: Illegal worker thread state.");
				}
			}
			if (Interlocked.Read(ref this._dieThreadCommand) != 0L)
			{
				Interlocked.Exchange(ref this._workState, 0L);
				return;
			}
			if (signaled)
			{
				lock (this._command)
				{
					scaleCommand.copyValuesFrom(this._command);
				}
				ImgRect* srcRegion = scaleCommand.getSourceRegion();
				ImgRect* tgtRegion = scaleCommand.getTargetRegion();
				ImageScaler.scaleByAlgoBilinear_NoBounds(srcRegion, tgtRegion);
				Interlocked.Exchange(ref this._workState, 0L);
			}
			if (Interlocked.Read(ref this._dieThreadCommand) != 0L)
			{
				Interlocked.Exchange(ref this._workState, 0L);
				if (scaleCommand != null)
				{
					scaleCommand.Dispose();
				}
				return;
			}
		}
	}
	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		this.stopThread();
	}
	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
}
