/// <summary>
/// Writes its state through an ES2Writer and reads it back from a StateReader.
/// </summary>
public interface SerializableObject {
	void WriteState(ES2Writer writer);
	void ReadState(StateReader reader);
}
