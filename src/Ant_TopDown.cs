/*
 * An Insect type that only passes false to the base constructor.
 */
using UnityEngine;

public class Ant_TopDown : Insect
{
	public Ant_TopDown() : base(false)
	{
	}
}
