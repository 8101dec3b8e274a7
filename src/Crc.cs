using System.Text;

/// <summary>
/// CRC-32 (IEEE) of a name's UTF-8 bytes; file lists key their entries by it.
/// </summary>
public static class Crc
{
	private static uint[] ms_table = MakeTable ();

	private static uint[] MakeTable()
	{
		uint[] table = new uint[256];
		for (uint i = 0; i < 256; i++)
		{
			uint c = i;
			for (int k = 0; k < 8; k++)
			{
				c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
			}
			table[i] = c;
		}
		return table;
	}

	public static int GetCrc(string name)
	{
		uint crc = 0xFFFFFFFFu;
		foreach (byte b in Encoding.UTF8.GetBytes (name))
		{
			crc = ms_table[(crc ^ b) & 0xFF] ^ (crc >> 8);
		}
		return (int)(crc ^ 0xFFFFFFFFu);
	}
}
