/*
 * An Insect type that only passes false to the base constructor.
 */
using UnityEngine;

public class FireAnt_TopDown : Insect
{
	public FireAnt_TopDown() : base(false)
	{
	}
}
