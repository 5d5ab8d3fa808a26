namespace game
{
	public partial class Human
	{
	}
}
