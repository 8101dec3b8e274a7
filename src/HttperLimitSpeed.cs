/*
 * Downloads queued requests on one background thread, one at a time and lowest order first,
 * optionally throttled to a speed and checked against an expected size. RebindData may change a
 * queued or running request, and AddIgnoreFiles drops names before they start. Each result, null
 * on failure, goes to Httper.Post, so handlers run on the main thread in Httper.Loop.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;

/// <summary>
/// Background downloads one at a time on a worker thread, lowest order first; results reach their
/// handlers on the main thread through Httper.Loop.
/// </summary>
public class HttperLimitSpeed : Singleton<HttperLimitSpeed>
{
	private class Request
	{
		public string url;
		public Httper.Handler handler;
		public object param;
		public bool limitSpeed;
		public int order;
		public long size;
		public int speed; // KB per second
	}

	/// <summary>
	/// Also the lock and monitor for m_ignore, m_current and m_cancel; Apply and Close pulse it to
	/// wake the worker.
	/// </summary>
	private List<Request> m_queue = new List<Request>();
	private HashSet<string> m_ignore = new HashSet<string>();
	private Request m_current;
	private CancellationTokenSource m_cancel;
	private HttpClient m_client = new HttpClient();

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
				// Cleared so that a later Start makes a new thread with a fresh token, while the
				// old thread sees its cancelled token and stops.
				m_cancel = null;
			}
			m_queue.Clear ();
			Monitor.PulseAll (m_queue);
		}
	}

	public void Apply(string url, Httper.Handler handler, object param, bool limitSpeed, int order, long size, int speed)
	{
		Request req = new Request ();
		req.url = url;
		req.handler = handler;
		req.param = param;
		req.limitSpeed = limitSpeed;
		req.order = order;
		req.size = size;
		req.speed = speed;
		lock (m_queue)
		{
			m_queue.Add (req);
			Monitor.PulseAll (m_queue);
		}
	}

	public void RebindData(string url, Httper.Handler handler, bool limitSpeed, int order, int speed)
	{
		lock (m_queue)
		{
			foreach (Request req in m_queue)
			{
				if (req.url == url)
				{
					Rebind (req, handler, limitSpeed, order, speed);
				}
			}
			// The running request is rebound too; Run reads req.handler only after the download,
			// so a new handler still receives that result.
			if (m_current != null && m_current.url == url)
			{
				Rebind (m_current, handler, limitSpeed, order, speed);
			}
		}
	}

	private void Rebind(Request req, Httper.Handler handler, bool limitSpeed, int order, int speed)
	{
		req.handler = handler;
		req.limitSpeed = limitSpeed;
		req.order = order;
		req.speed = speed;
	}

	public void AddIgnoreFiles(string name)
	{
		lock (m_queue)
		{
			m_ignore.Add (name);
		}
	}

	// drops ignored files from the queue, takes the lowest order (first queued among equals)
	private Request Next()
	{
		Request best = null;
		for (int i = m_queue.Count - 1; i >= 0; i--)
		{
			Request req = m_queue[i];
			// Ignored names are matched against the text after the URL's final '/'.
			if (req.order == Setup.ignoreDownLoadIndex || m_ignore.Contains (req.url.Substring (req.url.LastIndexOf ('/') + 1)))
			{
				m_queue.RemoveAt (i);
			}
			else if (best == null || req.order <= best.order)
			{
				best = req;
			}
		}
		m_queue.Remove (best);
		return best;
	}

	private void Run(CancellationToken token)
	{
		while (!token.IsCancellationRequested)
		{
			Request req;
			lock (m_queue)
			{
				req = Next ();
				m_current = req;
				if (req == null)
				{
					// The timeout makes the worker recheck cancellation at least every 200 ms,
					// even when nothing pulses it.
					Monitor.Wait (m_queue, 200);
					continue;
				}
			}

			// Downloads outside the lock, so Apply and RebindData don't wait for it.
			byte[] data = Download (req, token);
			lock (m_queue)
			{
				m_current = null;
			}
			// After Close nothing is posted, so handlers of cancelled downloads are not called.
			if (!token.IsCancellationRequested)
			{
				Singleton<Httper>.instance.Post (req.handler, data, req.param, data == null);
			}
		}
	}

	private byte[] Download(Request req, CancellationToken token)
	{
		try
		{
			using (HttpResponseMessage resp = m_client.Send (new HttpRequestMessage (HttpMethod.Get, req.url), HttpCompletionOption.ResponseHeadersRead, token))
			using (Stream stream = resp.EnsureSuccessStatusCode ().Content.ReadAsStream (token))
			{
				MemoryStream ms = new MemoryStream ();
				byte[] buffer = new byte[4096];
				Stopwatch watch = Stopwatch.StartNew ();
				int n;
				while ((n = stream.Read (buffer, 0, buffer.Length)) > 0)
				{
					ms.Write (buffer, 0, n);
					if (req.limitSpeed && req.speed > 0)
					{
						// Milliseconds the bytes so far should take at the set speed, minus the
						// time already spent: 204800 bytes at 100 KB/s should take 2000 ms, so
						// after 500 ms it waits 1500.
						long wait = ms.Length * 1000 / (req.speed * 1024L) - watch.ElapsedMilliseconds;
						// WaitOne returns true when Close cancels the token, which abandons the
						// download.
						if (wait > 0 && token.WaitHandle.WaitOne ((int)wait))
						{
							return null;
						}
					}
				}
				// A size of zero or less skips the check, and a mismatch is reported as a failure.
				if (req.size > 0 && ms.Length != req.size)
				{
					throw new IOException ("size " + ms.Length + " != " + req.size);
				}
				return ms.ToArray ();
			}
		}
		catch (Exception e)
		{
			Logger.Error ("------------ HttperLimitSpeed error url = {0}, msg = {1}", req.url, e.Message);
			return null;
		}
	}
}
