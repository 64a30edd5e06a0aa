// Stand-in for Easy Save 2's writer and reader: values in order over BinaryWriter/BinaryReader
// (string, int, long, bool). A null string is written as an empty one, and so reads back as "".
using System;
using System.IO;

public class ES2Writer : IDisposable
{
	private readonly BinaryWriter _writer;

	public ES2Writer(Stream stream)
	{
		_writer = new BinaryWriter(stream);
	}

	public void Write<T>(T value)
	{
		switch (value)
		{
			case string s: _writer.Write(s); break;
			case null when typeof(T) == typeof(string): _writer.Write(string.Empty); break;
			case int i: _writer.Write(i); break;
			case long l: _writer.Write(l); break;
			case bool b: _writer.Write(b); break;
			default: throw new NotSupportedException(typeof(T).Name);
		}
	}

	public void Dispose()
	{
		_writer.Dispose();
	}
}

public class ES2Reader : IDisposable
{
	private readonly BinaryReader _reader;

	public ES2Reader(Stream stream)
	{
		_reader = new BinaryReader(stream);
	}

	public T Read<T>()
	{
		Type type = typeof(T);
		object value = type == typeof(string) ? _reader.ReadString() : type == typeof(int) ? _reader.ReadInt32()
			: type == typeof(long) ? _reader.ReadInt64() : type == typeof(bool) ? (object) _reader.ReadBoolean()
			: throw new NotSupportedException(type.Name);
		return (T) value;
	}

	public void Dispose()
	{
		_reader.Dispose();
	}
}
