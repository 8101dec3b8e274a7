/*
 * Append takes keyed work from any thread, and the one thread made by Start runs it in first-in
 * order. m_queue is the list and also the lock and signal object. Close cancels that thread's
 * token and drops all waiting work. Each thread keeps its own token, so a later Start gets a fresh
 * thread while the old one stops.
 */
using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Runs queued operations one by one on a worker thread; a key already waiting is not queued twice.
/// </summary>
public class MultiThreadAsyncOperation : Singleton<MultiThreadAsyncOperation>
{
	private class Operation
	{
		public string key;
		public Utility.ObjectHandler handler;
		public object param;
	}

	private List<Operation> m_queue = new List<Operation>();
	private CancellationTokenSource m_cancel;

	public void Start()
	{
		lock (m_queue)
		{
			if (m_cancel != null)
			{
				return;
			}
			m_cancel = new CancellationTokenSource ();
			CancellationToken token = m_cancel.Token;
			Thread thread = new Thread (() => Run (token));
			thread.IsBackground = true;
			thread.Start ();
		}
	}

	public void Close()
	{
		lock (m_queue)
		{
			if (m_cancel != null)
			{
				m_cancel.Cancel ();
				m_cancel = null;
			}
			m_queue.Clear ();
			Monitor.PulseAll (m_queue);
		}
	}

	public void Append(string key, Utility.ObjectHandler handler, object param)
	{
		lock (m_queue)
		{
			// Only waiting entries are compared: an operation Run has taken is out of the list, so
			// its key can be queued again while it runs.
			if (m_queue.Exists (op => op.key == key))
			{
				return;
			}
			Operation operation = new Operation ();
			operation.key = key;
			operation.handler = handler;
			operation.param = param;
			m_queue.Add (operation);
			Monitor.PulseAll (m_queue);
		}
	}

	private void Run(CancellationToken token)
	{
		while (!token.IsCancellationRequested)
		{
			Operation operation;
			lock (m_queue)
			{
				if (m_queue.Count == 0)
				{
					// The 200 ms limit makes the loop recheck the token even when nothing pulses.
					Monitor.Wait (m_queue, 200);
					continue;
				}
				operation = m_queue[0];
				m_queue.RemoveAt (0);
			}

			try
			{
				// This runs outside the lock, so other threads can Append meanwhile; a throw is
				// logged and the loop goes on.
				operation.handler (operation.param);
			}
			catch (Exception e)
			{
				Logger.Error ("------------ MultiThreadAsyncOperation error key = {0}, msg = {1}", operation.key, e.Message);
			}
		}
	}
}
