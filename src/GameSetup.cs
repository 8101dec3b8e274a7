/*
 * Parses the setup text asset into settings that other classes read through the properties; a key
 * missing from the file keeps the default set on its field.
 */
using UnityEngine;

/// <summary>
/// The game's settings, read from the Resources text asset "setup" (plain key=value lines).
/// </summary>
public class GameSetup : Singleton<GameSetup>
{
	private bool m_platform = false;
	private bool m_update_code = false;
	private bool m_update_res = false;
	private string m_cdn_url = string.Empty;
	private string m_server_host = string.Empty;
	private int m_server_port = 0;
	private string m_referer = string.Empty;
	private string m_ad_param = string.Empty;

	public bool platform { get { return m_platform; } }
	/// <summary>
	/// Only the two update switches can be changed after loading.
	/// </summary>
	public bool updateCode { get { return m_update_code; } set { m_update_code = value; } }
	public bool updateRes { get { return m_update_res; } set { m_update_res = value; } }
	public string cdnUrl { get { return m_cdn_url; } }
	public string serverHost { get { return m_server_host; } }
	public int serverPort { get { return m_server_port; } }
	public string referer { get { return m_referer; } }
	public string adParam { get { return m_ad_param; } }

	public void Load()
	{
		TextAsset text = Resources.Load ("setup") as TextAsset;
		if (text == null)
		{
			Logger.Error ("------------ GameSetup Load error: no setup file");
			// Without the asset every setting keeps its default.
			return;
		}

		foreach (string line in text.text.Split ('\n'))
		{
			int index = line.IndexOf ('=');
			// Skips lines with no '=' and lines with nothing before it.
			if (index <= 0)
			{
				continue;
			}

			// The value is everything after the first '=', so it may itself contain '='. Trim also
			// strips the '\r' that Split('\n') leaves on CRLF lines.
			string value = line.Substring (index + 1).Trim ();
			// Unknown keys are ignored, and for a repeated key the last line wins.
			switch (line.Substring (0, index).Trim ())
			{
			// Only the exact lowercase text true counts as true, so True gives false.
			case "platform": m_platform = value == "true"; break;
			case "updateCode": m_update_code = value == "true"; break;
			case "updateRes": m_update_res = value == "true"; break;
			case "cdnUrl": m_cdn_url = value; break;
			case "serverHost": m_server_host = value; break;
			// A value that doesn't parse leaves the port 0, since TryParse sets its out argument
			// to 0 on failure.
			case "serverPort": int.TryParse (value, out m_server_port); break;
			case "referer": m_referer = value; break;
			case "adParam": m_ad_param = value; break;
			}
		}
		Logger.Debug ("GameSetup: updateCode = {0}, updateRes = {1}, cdnUrl = {2}", m_update_code, m_update_res, m_cdn_url);
	}
}
