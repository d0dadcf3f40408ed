/// <summary>
/// 星座(エリア). Each area is one bit, in play order: StageDataUtil takes the bit position as the
/// constellation index and shifts a value left to get the next area. The names are the stage-select
/// background prefab names ("&lt;area&gt;_BG").
/// </summary>
public enum SELECTED_AREA
{
	NON = 0,
	MOUSE = 1 << 0,
	COW = 1 << 1,
	TIGER = 1 << 2,
	RABBIT = 1 << 3,
	DRAGON = 1 << 4,
	SNAKE = 1 << 5,
	HORSE = 1 << 6,
	SHEEP = 1 << 7,
	MONKEY = 1 << 8,
	CHICKEN = 1 << 9,
	DOG = 1 << 10,
	WILDBOAR = 1 << 11,
	ARGO = 1 << 12,
	NEW_DRAGON = 1 << 13,
	// The highest area. These two name the last area rather than a value of their own: a value
	// past NEW_DRAGON would become the latest area, and one before MOUSE would shift the areas
	// that StageDataUtil.GetSelectedAreaByIndex counts from the lowest value.
	NEBURA = NEW_DRAGON,
	U0 = NEW_DRAGON,
}
