/*
 * While free and alive, the enemy circles the player. Each Update it steers along the tangent to
 * the player direction, bent slightly inward, and boosts the speed of every other enemy type
 * within SpeedRadius. Once captured, it drifts toward the player through clamped velocity changes
 * instead. Its particle aura is found by name on the first Spawn and sized to 1.5 times
 * SpeedRadius. The aura emits only while the enemy is free and alive.
 */
using System;
using UnityEngine;
using PathologicalGames;
using RalraRix.Data;

public class BlueEnemy : EnemyBehavior
{
	protected float distance;
	[Range (0, 15)]
	public float SpeedBoost = 1;
	[Range (0, 15)]
	public float SpeedRadius = 10;
	[Range(0, 1000)]
	public float SpeedBoostDuration = 1000f;
	public bool CounterClockwise = true;
	protected ParticleSystem ForceFieldBoost;

	public override void Update ()
	{
		base.Update ();
		if (!IsCaptured) {
			if (null != ForceFieldBoost) {
				ForceFieldBoost.enableEmission = (!isCaptured && Alive);
				ForceFieldBoost.startSize = 1.5f * SpeedRadius;
			}


			if (!Alive || GameSession.Current.Player == null) {
				return;
			}

			Vector3 diff = Vector3.zero;

			Vector3 home = GameSession.Current.Player.transform.position;
			Vector3 homeDiff = home - this.transform.position;
			homeDiff.Normalize ();
			// Gives the tangent direction. With the player due +z, homeDiff (0,0,1) crossed with
			// up gives (-1,0,0), which CounterClockwise negates to (1,0,0). Adding 0.3 of homeDiff
			// and normalizing gives about (0.96,0,0.29), a path that spirals inward.
			Vector3 cw = Vector3.Cross (homeDiff, Vector3.up);
			if (CounterClockwise) {
				cw = -cw;
			}

			diff = cw;
			diff = diff + (homeDiff * 0.3f);
			diff.Normalize ();

			Vector3 PlaneNormal = Vector3.Cross (diff, Vector3.up);

			Plane p = new Plane (PlaneNormal, transform.position);


			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (diff, Vector3.up), Time.deltaTime * 10f);


			Vector3 dir = diff * Speed;

			RB.velocity = dir;

			// Blue enemies, this one included, are skipped, so they never boost each other. Every
			// other enemy is sent the boost again on each frame it stays inside the sphere.
			Collider[] col = Physics.OverlapSphere (transform.position, SpeedRadius, 1 << LayerMask.NameToLayer ("Enemy"));
			int i = 0;
			while (i < col.Length) {
				if (col [i].gameObject.GetComponent<BlueEnemy> () != null) {
					i++;
					continue;
				}
				EnemyBehavior enemyScript = col [i].gameObject.GetComponent<EnemyBehavior> ();

				if (null == enemyScript) {
					i++;
					continue;
				}
				enemyScript.TemporarySpeedBoost (SpeedBoost, SpeedBoostDuration);
				i++;


			}
		} else {
			MoveTowardsPlayer ();
		}



	}

	void MoveTowardsPlayer ()
	{
		Vector3 forw = Vector3.zero;
		PlayerBehavior PB = GameSession.Current.Player;
		if (PB != null && PB.Alive) {
			forw = PB.transform.position - this.transform.position;
		}
		//Normalize it (so the speed is constant) and multiply by the speed.
		forw.Normalize ();

		// If the player is missing or dead, forw stays zero and the enemy brakes. The change is
		// capped at 1 per axis per frame: with Speed 3 and a resting body, a desired (3,0,0)
		// becomes (1,0,0).
		Vector3 vel = RB.velocity;
		Vector3 diff = (forw * Speed) - vel;
		diff.x = Mathf.Clamp (diff.x, -1f, 1f);
		diff.z = Mathf.Clamp (diff.z, -1f, 1f);
		diff.y = 0;
		RB.AddForce (diff, ForceMode.VelocityChange);
	}

	public override void Spawn (PropertyMap properties)
	{
		base.Spawn (properties);

		// The hierarchy search runs only until a particle system is found; the result is then kept
		// across pooled respawns.
		if (null == ForceFieldBoost) {
			Transform enemyAura = BranoRix.Utilities.FindUtilities.SearchHierarchyForTransform (transform, "ForceFieldBoost");
			if (enemyAura) {
				ForceFieldBoost = enemyAura.gameObject.GetComponentInChildren<ParticleSystem> ();
			}
		}

		if (null != ForceFieldBoost) {
			ForceFieldBoost.enableEmission = true;
			ForceFieldBoost.startSize = 1.5f * SpeedRadius;
		}
	}

	public override void Despawn ()
	{
		base.Despawn ();
	}

	protected override void GetCaptured ()
	{


		Vector3 target = GameSession.Current.Player.transform.position;
		Vector3 toTarget = target - this.transform.position;
		toTarget.Normalize ();

		RB.velocity = toTarget * Speed;

		if (null != ForceFieldBoost) {
			ForceFieldBoost.enableEmission = false;
			ForceFieldBoost.startSize = 1.5f * SpeedRadius;
		}

		base.GetCaptured ();

	}

	public override void Die ()
	{
		base.Die ();
		if (null != ForceFieldBoost) {
			ForceFieldBoost.enableEmission = false;
			ForceFieldBoost.startSize = 1.5f * SpeedRadius;
		}
	}
}
