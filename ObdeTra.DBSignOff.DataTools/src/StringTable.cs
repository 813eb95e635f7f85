/*
 * Returns strings by integer id from an embedded resource and caches each one after first use. The
 * first call opens the resource and reads a header holding either a shared key or a key-length
 * setting. Each id maps to a stream position that holds an optional key, a flagged length and
 * encrypted bytes; these go through Decryptor, then a second mix with the calling assembly's
 * public key token if it has one. The method is synchronized, so one thread at a time uses the
 * cache and reader.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Reflection;
using System.Runtime.CompilerServices;

internal static class StringTable
{
    private static BinaryReader reader;
    private static byte[] sharedKey;
    private static short keyLength;
    private static bool hashOnly;
    private static byte[] publicKeyToken;
    private static readonly Dictionary<int,string> cache = new Dictionary<int,string>(12);

	[MethodImpl(MethodImplOptions.Synchronized)]
	public static string GetString(int id)
	{
        string text;
            if (cache.TryGetValue(id, out text))
                return text;
		// The reader and header are loaded on first use and again after the close below.
		if (reader == null)
		{
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			Assembly callingAssembly = Assembly.GetCallingAssembly();
            hashOnly = false;
            reader = new BinaryReader(executingAssembly.GetManifestResourceStream("\u2005\u2009\u2009\u2005\u200B\u2005\u2003\u2009\u2007\u2008\u200A\u2009\u2005"));
			short headerLength = (short)(reader.ReadInt16() ^ -11546);
			if (headerLength == 0)
			{
				keyLength = (short)((int)reader.ReadInt16() ^ -26243);
			}
			else
			{
				sharedKey = reader.ReadBytes((int)headerLength);
			}
			// An empty token is stored as null, so the later token check treats unsigned and
			// empty-token callers the same.
			publicKeyToken = callingAssembly.GetName().GetPublicKeyToken();
			if (publicKeyToken != null && publicKeyToken.Length == 0)
			{
				publicKeyToken = null;
			}
		}
		int position = id ^ -253075878;
		reader.BaseStream.Position = (long)position;
		byte[] key;
		if (sharedKey != null)
		{
			key = sharedKey;
		}
		else
		{
			// A key length of -1 means each entry stores its own length; 0 means the entry has no
			// key.
			short entryKeyLength = (keyLength == -1) ? (short)(reader.ReadInt16() ^ -15300 ^ position) : keyLength;
			key = (entryKeyLength == 0) ? null : reader.ReadBytes((int)entryKeyLength);
		}
		int length = reader.ReadInt32() ^ position ^ 272406172;
		// The top bit flags one-byte text: 0x80000005 means 5 bytes, one char each.
		bool isAnsi = ((length & int.MinValue) != 0);
		if (isAnsi)
		{
			length &= int.MaxValue;
		}
		byte[] data = Decryptor.Decrypt(key, reader.ReadBytes(length));
		bool hasToken = publicKeyToken != null;
                if (hasToken != hashOnly)
		{
			for (int i = 0; i < length; i++)
			{
				// The token is cycled in 8-byte steps and each byte is rotated left 3 bits, so
				// 0x81 becomes 0x0C.
				byte b = publicKeyToken[i & 7];
				b = (byte)(b << 3 | b >> 5);
				data[i] = (byte)((int)data[i] ^ (int)b);
			}
		}
            if (isAnsi && !hashOnly)
		{
			char[] chars = new char[length];
			for (int j = 0; j < length; j++)
			{
				chars[j] = (char)data[j];
			}
                text = new string(chars);
		}
		else
		{
                text = Encoding.Unicode.GetString(data, 0, data.Length);
		}
            if (hashOnly)
                text = (id + length ^ 936568).ToString("X");
        // Interned so equal strings share one instance.
        text = string.Intern(text);
            cache.Add(id, text);
            // When the cache reaches 12 entries, the reader closes and the key data is dropped; a
            // later uncached id opens it again.
            if (cache.Count == 12)
        {
			reader.Close();
            reader = null;
			publicKeyToken = null;
			sharedKey = null;
		}
            return text;
    }
}
