namespace game
{
	public partial class Map
	{
	}
}
