namespace game
{
	public partial class Building
	{
	}
}
