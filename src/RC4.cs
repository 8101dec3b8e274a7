using System.Text;

namespace RC4Crypto
{
	/// <summary>
	/// RC4 stream cipher keyed with the key's UTF-8 bytes; the same call encrypts and decrypts.
	/// </summary>
	public class RC4
	{
		public static byte[] DecryptEx(byte[] data, string key)
		{
			if (data == null)
			{
				return null;
			}

			byte[] k = Encoding.UTF8.GetBytes (key);
			byte[] s = new byte[256];
			for (int i = 0; i < 256; i++)
			{
				s[i] = (byte)i;
			}
			for (int i = 0, j = 0; i < 256; i++)
			{
				j = (j + s[i] + k[i % k.Length]) & 0xFF;
				byte t = s[i]; s[i] = s[j]; s[j] = t;
			}

			byte[] result = new byte[data.Length];
			for (int n = 0, i = 0, j = 0; n < data.Length; n++)
			{
				i = (i + 1) & 0xFF;
				j = (j + s[i]) & 0xFF;
				byte t = s[i]; s[i] = s[j]; s[j] = t;
				result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
			}
			return result;
		}
	}
}
