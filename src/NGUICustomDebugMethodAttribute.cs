using System;

/// <summary>
/// Lists a method in the debug menu under the given path, e.g. "Player:HitWeb".
/// </summary>
[AttributeUsage( AttributeTargets.Method )]
public class NGUICustomDebugMethodAttribute : Attribute
{
	public readonly string path;

	public NGUICustomDebugMethodAttribute( string path )
	{
		this.path = path;
	}
}
