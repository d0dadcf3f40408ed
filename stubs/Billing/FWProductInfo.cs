// Stand-in for the store plugin's FWProductInfo: one product as the store lists it, with its price
// in the player's currency.
public class FWProductInfo
{
	public string productId;
	public string price;
	public string priceLocale;
	public string title;
	public string description;
}
