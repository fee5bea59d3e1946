/*
 * Card role in the deploy UI: a deploy card or a reward card.
 */
namespace Revolution.UI.GameDeploy
{
	public enum CardType
	{
		Deploy,
		Reward
	}
}
