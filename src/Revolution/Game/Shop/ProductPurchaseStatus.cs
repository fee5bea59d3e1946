/*
 * Three purchase states, with Purchased first so it is the zero default.
 */
namespace Revolution.Game.Shop
{
	public enum ProductPurchaseStatus
	{
		Purchased,
		NomPurchased,
		Undefined
	}
}
