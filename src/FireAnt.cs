/*
 * An Insect type that only passes false to the base constructor.
 */
using UnityEngine;

public class FireAnt : Insect
{
	public FireAnt() : base(false)
	{
	}
}
