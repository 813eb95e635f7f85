/// <summary>
/// Reverses a byte-wise XOR transform in place. Each byte mixes key byte 1, the previous input byte
/// plus 3, and a generator byte; one linear congruential step from key bytes 0 and 2 and the length
/// yields two bytes. It returns the same array.
/// </summary>
internal static class Decryptor
{
	public static byte[] Decrypt(byte[] key, byte[] data)
	{
		byte seed = key[1];
		int length = data.Length;
		byte previous = (byte)((length + 11) ^ ((int)seed + 7));
		uint state = (uint)((int)key[0] | (int)key[2] << 8) + ((uint)previous << 3);
		ushort random = 0;
		for (int i = 0; i < length; i++)
		{
			if ((i & 1) == 0)
			{
				state = state * 214013u + 2531011u;
				random = (ushort)(state >> 16);
			}
			byte mask = (byte)random;
			random = (ushort)(random >> 8);
			byte current = data[i];
			data[i] = (byte)((int)current ^ (int)seed ^ (int)previous + 3 ^ (int)mask);
			previous = current;
		}
		return data;
	}
}
