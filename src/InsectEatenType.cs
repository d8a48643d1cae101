/// <summary>
/// How the spider came to eat an insect; a devoured insect scores as INSECTS_DEVOURED.
/// </summary>
public enum InsectEatenType
{
	EATEN_ON_WEB,
	EATEN_BY_TOUCH,
	EATEN_BY_TACKLE,
	DEVOURED
}
