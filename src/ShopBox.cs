/*
 * Holds one optional shop item and saves it as a "no item" flag followed by the item's own state,
 * so ReadState must consume fields in the same order WriteState wrote them.
 */
using UnityEngine;

public class ShopBox : SerializableObject {

    public RoadShopItem item;
    public bool isExtender = false;

    public ShopBox() { }
    public ShopBox(RoadShopItem item) { 
        this.item = item ;
    }

    public bool isEmpty 
    {
        get {
            return item == null || Utils.IsEmpty(item.type) ;
        }
    }


	public void WriteState(ES2Writer writer) {
        writer.Write(item==null);
        if (item != null)
        {
            item.WriteState(writer);
        }
	}

	public void ReadState(StateReader reader) {
        bool noItem = reader.Read<bool>();
        // When the flag says no item, the existing item field is left as it was rather than set to
        // null.
        if (!noItem)
        {
            item = new RoadShopItem();
            item.ReadState(reader);
        }
	}
}
