/// <summary>
/// Groups the coin shop's Item type, which holds only a price.
/// </summary>
public class ShopCoinItemList
{
    public class Item
    {
        public float Price;
    }
}
