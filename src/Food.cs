/// <summary>
/// Something edible that can tell whether it is a drink.
/// </summary>
public interface Food
{
    bool IsDrink();
}
