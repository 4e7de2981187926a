/*
 * Tile whose rigidbody is simulated without gravity while shown and made kinematic while hidden.
 */
using UnityEngine;

public class SimplePhysicsTile : Tile
{
	public override void Show()
	{
		base.Show();
		GetComponent<Rigidbody>().useGravity = false;
		GetComponent<Rigidbody>().isKinematic = false;
	}

	public override void Hide()
	{
		base.Hide();
		GetComponent<Rigidbody>().useGravity = false;
		GetComponent<Rigidbody>().isKinematic = true;
	}
}
