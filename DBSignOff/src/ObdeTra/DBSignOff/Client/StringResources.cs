/*
 * Returns display strings by integer id from an embedded resource and caches each one after it is
 * read. The first call opens the resource and reads a header. The header gives either one key
 * shared by every entry, or a fixed or per-entry key length. That call also records the calling
 * assembly's public key token. An id is XORed into a stream offset, where an optional key, a
 * length word and a payload sit. The payload passes through Decryptor.Decrypt and then through an
 * XOR with the token bytes when a token exists.
 */
using System;
using System.Data;
using System.Runtime.CompilerServices;


namespace ObdeTra.DBSignOff {
	namespace Client {
		internal static class StringResources {
			private static System.IO.BinaryReader reader;
			private static readonly System.Collections.Generic.Dictionary<int, String> cache = new System.Collections.Generic.Dictionary<int, String>(478, null);
			private static byte[] sharedKey;
			private static byte[] publicKeyToken;
			private static short keyLength;
			private static bool skipDecoding;

			/// <summary>
			/// Synchronized because every call moves and reads the one shared stream position, and
			/// concurrent seeks and reads would interleave.
			/// </summary>
			[MethodImpl(MethodImplOptions.Synchronized)]
			public static String GetString(int id) {
				String result;
				if (cache.TryGetValue(id, out result)) return result;
				System.Reflection.Assembly executingAssembly;
				System.Reflection.Assembly callingAssembly;
				short headerLength;
				System.Reflection.AssemblyName callingName;
				if (reader == null)
				{
					executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
					callingAssembly = System.Reflection.Assembly.GetCallingAssembly();
					skipDecoding = false;
					reader = new System.IO.BinaryReader(executingAssembly.GetManifestResourceStream("\u2008\u2008\u2008\u2006\u2006\u2006\u200B\u2003\u2001\u2008\u2009\u200B\u2001\u200B"));
					headerLength = (short)(reader.ReadInt16() ^ 13584);
					if (headerLength == 0)
					{
						keyLength = (short)(reader.ReadInt16() ^ -12593);
					}
					else
					{
						sharedKey = reader.ReadBytes(headerLength);
					}
					callingName = callingAssembly.GetName();
					publicKeyToken = callingName.GetPublicKeyToken();
					// An empty token counts as no token, so the token XOR step is skipped.
					if (((publicKeyToken != null)) && (publicKeyToken.Length == 0))
						publicKeyToken = null;
				}
				int position = id ^ -1782773823;
				reader.BaseStream.Position = position;
				byte[] key;
				short length;
				if (sharedKey != null)
				{
					key = sharedKey;
				}
				else {
					if (keyLength == -1)
						length = (short)(reader.ReadInt16() ^ 404 ^ position);
					else
						length = keyLength;
					if (length == 0)
						key = null;
					else
						key = reader.ReadBytes(length);
				}
				int count = reader.ReadInt32() ^ position ^ 271086676;
				// The top bit flags one byte per character; for example, a decoded count of
				// 0x80000005 means 5 bytes, each widened to a char, while without the flag the
				// bytes are read as UTF-16.
				Boolean isAscii = !((count & int.MinValue) == 0);
				if (isAscii) count &= int.MaxValue;
				byte[] data = Decryptor.Decrypt(key, reader.ReadBytes(count));
				if ((publicKeyToken != null) != skipDecoding)
				{
					for (int index = 0; index < count; index++)
					{
						byte tokenByte = publicKeyToken[index & 7];
						// circular shift
						tokenByte = (byte)((tokenByte << 3) | (tokenByte >> 5));
						// The rotate moves each bit three places left with wraparound, so 0x81
						// becomes 0x0C before it is XORed in; index & 7 cycles through the token's
						// eight bytes.
						data[index] ^= tokenByte;
					}
				}
				if (isAscii && !skipDecoding)
				{
					char[] chars = new char[count];
					for (int charIndex = 0; charIndex < count; charIndex++)
					{
						chars[charIndex] = (char)data[charIndex];
					}
					result = new String(chars);
				}
				else {
					result = System.Text.Encoding.Unicode.GetString(data, 0, data.Length);
				}
				if (skipDecoding) {
					result = (id + count ^ 936568).ToString("X");
				}
				result = String.Intern(result);
				cache.Add(id, result);
				// Once 478 entries are cached, the reader and key material are released and the
				// cache alone serves those ids.
				if (cache.Count == 478)
				{
					reader.Close();
					reader = null;
					publicKeyToken = null;
					sharedKey = null;
				}
				return result;
			}
		}
	}
}
