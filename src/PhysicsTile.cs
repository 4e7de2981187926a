/*
 * Show enables the tile's collider and makes its rigidbody non-kinematic and gravity-free; Hide
 * disables both. Hitting a child of an obstacle explodes that obstacle, and entering a TilesOnly
 * trigger pushes the tile.
 */
using UnityEngine;

public class PhysicsTile : Tile
{
	const float PLAYER_COLLISION_POWER = 1500;

	public override void Show()
	{
		base.Show();

		GetComponent<Collider>().enabled = true;
		GetComponent<Rigidbody>().isKinematic = false;
		GetComponent<Rigidbody>().useGravity = false;
		GetComponent<Rigidbody>().detectCollisions = true;
	}

	public override void Hide()
	{
		base.Hide();

		GetComponent<Collider>().enabled = false;
		GetComponent<Rigidbody>().isKinematic = true;
		GetComponent<Rigidbody>().useGravity = false;
		GetComponent<Rigidbody>().detectCollisions = false;
	}

	void OnCollisionEnter(Collision other)
	{
		Obstacle obstacle = other.transform.parent == null ? null : other.transform.parent.GetComponent<Obstacle>();

		if (obstacle != null)
			obstacle.Explode(other.transform, 100000, 30f, false);
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == LayerMask.NameToLayer("TilesOnly"))
		{
			// Averages the direction away from the other object with its forward: away (1,0,0) and
			// forward (0,0,1) give (0.5,0,0.5), so the push leans along the other's heading.
			Vector3 direction = ((transform.position - other.transform.position).normalized + other.transform.forward) / 2.0f;
			GetComponent<Rigidbody>().AddForceAtPosition(direction*PLAYER_COLLISION_POWER, other.transform.position);
		}
	}
}
