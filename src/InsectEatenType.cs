/// <summary>
/// How the spider came to eat an insect; only one eaten on a web scores as WEB_INSECT_EATEN.
/// </summary>
public enum InsectEatenType
{
	EATEN_ON_WEB,
	EATEN_BY_TOUCH,
	EATEN_BY_TACKLE,
	DEVOURED
}
