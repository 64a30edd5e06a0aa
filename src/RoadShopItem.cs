/// <summary>
/// An item offered in a roadside shop box; type names the product.
/// </summary>
public class RoadShopItem : SerializableObject {

    public string type;

	public void WriteState(ES2Writer writer) {
        writer.Write(type);
	}

	public void ReadState(StateReader reader) {
        type = reader.Read<string>();
	}
}
