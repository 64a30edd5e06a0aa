/// <summary>
/// A product's runtime type and an amount; Spend takes that amount from GameController.productBank
/// all or nothing.
/// </summary>
public class ProductCount {

	public System.Type type;
	public int count;

	public ProductCount(Product product, int count) {
		type = product.GetType();
		this.count = count;
	}

	public virtual bool Spend() {
		return GameController.productBank.Spend(this);
	}
}
