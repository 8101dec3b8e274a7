using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// HTTP requests through WWW coroutines on the given behaviour; Loop hands finished requests
/// (its own and those posted by worker threads) to their handlers on the main thread.
/// </summary>
public class Httper : Singleton<Httper>
{
	public delegate void Handler(byte[] data, object param, bool error);

	private struct Result
	{
		public Handler handler;
		public byte[] data;
		public object param;
		public bool error;
	}

	private MonoBehaviour m_mono;
	private Queue<Result> m_finished = new Queue<Result>();

	public void Start(MonoBehaviour mono)
	{
		m_mono = mono;
		lock (m_finished)
		{
			m_finished.Clear ();
		}
	}

	/// <summary>
	/// retry: a failed request is sent once more before its handler hears of the error.
	/// </summary>
	public void Apply(string url, Handler handler, object param, bool retry)
	{
		m_mono.StartCoroutine (Request (url, handler, param, retry));
	}

	private IEnumerator Request(string url, Handler handler, object param, bool retry)
	{
		WWW www = new WWW (url);
		yield return www;

		if (string.IsNullOrEmpty (www.error))
		{
			Post (handler, www.bytes, param, false);
		}
		else if (retry)
		{
			Apply (url, handler, param, false);
		}
		else
		{
			Logger.Error ("------------ Httper error url = {0}, msg = {1}", url, www.error);
			Post (handler, null, param, true);
		}
		www.Dispose ();
	}

	/// <summary>
	/// Queues a result for Loop; safe from any thread.
	/// </summary>
	public void Post(Handler handler, byte[] data, object param, bool error)
	{
		Result result = new Result ();
		result.handler = handler;
		result.data = data;
		result.param = param;
		result.error = error;
		lock (m_finished)
		{
			m_finished.Enqueue (result);
		}
	}

	public void Loop()
	{
		while (true)
		{
			Result result;
			lock (m_finished)
			{
				if (m_finished.Count == 0)
				{
					return;
				}
				result = m_finished.Dequeue ();
			}
			result.handler (result.data, result.param, result.error);
		}
	}
}
