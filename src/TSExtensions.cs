/// <summary>
/// Extension methods that replace one coordinate of a vector, or of a transform's world position,
/// while keeping the others. The Vector2 and Vector3 versions take the struct by ref and change the
/// caller's variable in place. They can only be called on a variable or field, not on a property
/// such as transform.position. The Transform versions rebuild the position and assign it back
/// through the property.
/// </summary>
public static class TSExtensions
{
	public static void SetX(this ref UnityEngine.Vector2 V, float x)
	{
		V = new UnityEngine.Vector2(x, V.y);
	}

	public static void SetY(this ref UnityEngine.Vector2 V, float y)
	{
		V = new UnityEngine.Vector2(V.x, y);
	}

	public static void SetX(this ref UnityEngine.Vector3 V, float x)
	{
		V = new UnityEngine.Vector3(x, V.y, V.z);
	}

	public static void SetY(this ref UnityEngine.Vector3 V, float y)
	{
		V = new UnityEngine.Vector3(V.x, y, V.z);
	}

	public static void SetZ(this ref UnityEngine.Vector3 V, float z)
	{
		V = new UnityEngine.Vector3(V.x, V.y, z);
	}

	public static void SetX(this UnityEngine.Transform transform, float x)
	{
		transform.position = new UnityEngine.Vector3(x, transform.position.y, transform.position.z);
	}

	public static void SetY(this UnityEngine.Transform transform, float y)
	{
		transform.position = new UnityEngine.Vector3(transform.position.x, y, transform.position.z);
	}

	public static void SetZ(this UnityEngine.Transform transform, float z)
	{
		transform.position = new UnityEngine.Vector3(transform.position.x, transform.position.y, z);
	}
}
