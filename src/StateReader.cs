/// <summary>
/// Reads back, in the same order, what a SerializableObject wrote.
/// </summary>
public class StateReader {

	private ES2Reader _reader;

	public StateReader(ES2Reader reader) {
		_reader = reader;
	}

	public T Read<T>() {
		return _reader.Read<T>();
	}
}
