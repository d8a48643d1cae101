/*
 * An Insect type that only passes false to the base constructor.
 */
using UnityEngine;

public class Ant : Insect
{
	public Ant() : base(false)
	{
	}
}
