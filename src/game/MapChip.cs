namespace game
{
	public partial class MapChip
	{
	}
}
