/// <summary>
/// Obfuscates saved bytes: one byte naming the method, then the bytes transformed with the key.
/// </summary>
public class StateObfuscator
{
	public enum ObfuscatorType
	{
		XOR
	}

	private byte[] _key;

	public StateObfuscator(byte[] key)
	{
		_key = key;
	}

	public byte[] Obfuscate(byte[] bytes, ObfuscatorType type)
	{
		byte[] result = new byte[bytes.Length + 1];
		result[0] = (byte) type;
		Xor(bytes, 0, result, 1);
		return result;
	}

	public byte[] Deobfuscate(byte[] bytes)
	{
		// XOR is the only method, so the leading byte needs no dispatch.
		byte[] result = new byte[bytes.Length - 1];
		Xor(bytes, 1, result, 0);
		return result;
	}

	private void Xor(byte[] source, int sourceStart, byte[] target, int targetStart)
	{
		for (int i = 0; i + sourceStart < source.Length; i++)
		{
			target[i + targetStart] = (byte) (source[i + sourceStart] ^ _key[i % _key.Length]);
		}
	}
}
