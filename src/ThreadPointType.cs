/// <summary>
/// What a silk thread point is: an end, a plain point, a point inside a web (not drawn), or a
/// point of a top-down thread (rebuilds its collision edge).
/// </summary>
public enum ThreadPointType
{
	Anchor,
	NoWeb,
	WebComponent,
	TopDownThread,
}
