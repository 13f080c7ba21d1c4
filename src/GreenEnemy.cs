/*
 * A shielded enemy that normally moves through its MoveTowardsPlayer component. Once per life, it
 * dashes to put itself in front of another enemy that a player bullet is heading for.
 * GreenEnemyUtilities.CheckForInterception picks the target and bullet. While the dash lasts, the
 * default mover is off and DashingUpdate drives the rigidbody at DashSpeed. The dash ends on
 * arrival, when the target is lost, when the player lies ahead, or on capture; the default mover
 * then resumes.
 */
using System;
using UnityEngine;
using BranoRix.Utilities;

/// <summary>
/// Once it is within range of any bullets In LayerMask "PlayerBullets" and it's not
/// already carrying out its attack, it becomes overwhelmingly fast to capital D Dash
/// In.
/// </summary>
public class GreenEnemy : EnemyBehavior
{
	protected int hDash = Animator.StringToHash ("Dash");

	protected int hShield = Animator.StringToHash ("Shield");
	/// <summary>
	/// Starts at 1, but each Spawn resets it to 2.
	/// </summary>
	protected int ShieldHealth = 1;
	protected MoveTowardsPlayer DefaultMove;
	protected bool dashed = false;
	protected bool dashing = false;
	protected Projectile DashBullet;
	protected EnemyBehavior DashTarget;
	protected Rigidbody RB;

	public float DashSpeed = 30f;

	public float DashRadius = 6f;

	void Start ()
	{
		DefaultMove = GetComponent<MoveTowardsPlayer> ();
		RB = GetComponent<Rigidbody> ();
	}

	public override void Spawn (RalraRix.Data.PropertyMap properties)
	{
		base.Spawn (properties);
		if (anim) {
			anim.SetBool (hDash, false);
			anim.SetBool (hShield, true);
		}
		dashed = false;
		dashing = false;
		DashBullet = null;
		DashTarget = null;
		ShieldHealth = 2;
		if (DefaultMove) {
			DefaultMove.speed = Speed;
		}
	}

	public override void TakeDamage (int Damage, Vector3 direction)
	{
		// While the shield holds, damage is halved with integer division, so 15 becomes 7. The
		// second hit after a spawn breaks the shield, and later hits land in full.
		if (ShieldHealth > 0) {
			iTween.PunchScale (gameObject, Vector3.one * 0.5f, 0.5f);
			--ShieldHealth;
			if (ShieldHealth <= 0) {
				anim.SetBool (hShield, false);
				SlimeTools.IM.SpawnExplosion("ShieldBreak", transform.position);
				if (Sounds) {
					Sounds.PlaySound("ShieldBreak");
				}
			}
			base.TakeDamage (Damage / 2, direction);
		} else {
			base.TakeDamage (Damage, direction);
		}

	}

	protected override void GetCaptured ()
	{
		if (anim) {
			anim.SetBool (hDash, false);
		}
		if (dashing && null != DefaultMove && DefaultMove.enabled) {
			DefaultMove.enabled = false;
		}
		if (RB) {
			RB.velocity = Vector3.zero;
		}
		base.GetCaptured ();
	}

	void Update ()
	{
		base.Update ();
		if (IsCaptured || !Alive) {
			return;
		}

		// dashed stays set until the next Spawn, so each life allows at most one dash.
		if (!dashed && !dashing && GreenEnemyUtilities.CheckForInterception (gameObject, DashRadius, DashSpeed, out DashTarget, out DashBullet)) {
			if (Sounds) {
				Sounds.PlaySound ("GreenDash");
			}
			dashing = true;
			if (anim) {
				anim.SetBool (hDash, true);
			}
			if (null != DefaultMove && DefaultMove.enabled) {
				DefaultMove.enabled = false;
			}
		}

		if (dashing) {
			DashingUpdate ();
		} else {
			if (null != DefaultMove && !DefaultMove.enabled) {
				DefaultMove.enabled = true;
			}
		}
	}

	protected void DashingUpdate() {
		if (DashTarget == null) {
			dashed = true;
			dashing = false;
			if (anim) {
				anim.SetBool (hDash, false);
			}
			if (RB) {
				RB.velocity = Vector3.zero;
			}
			return;
		}

		if (null != DefaultMove) {
			if (DefaultMove.enabled) {
				DefaultMove.enabled = false;
			}
			if (RB) {
				RB.velocity = Vector3.zero;
			}
		}
		
		Vector3 targetPos = DashTarget.transform.position;
		// Aims 1.5 units ahead of the target along its direction of travel.
		targetPos += DashTarget.GetComponent<Rigidbody>().velocity.normalized * 1.5f;

		Vector3 myTransform = transform.position;
		Vector3 toTarget = targetPos - myTransform;
		toTarget.y = 0f;
		toTarget.Normalize ();
		// Arrival means being within one fixed step of dash travel: with DashSpeed 30 and a 0.02
		// step, that is 0.6 units. The enemy then snaps onto the point and takes the target's
		// speed if that is higher.
		if (MathUtilities.DistanceXZ (transform.position, targetPos) < DashSpeed * Time.fixedDeltaTime) {
			if (DashTarget.Speed > Speed) {
				Speed = DashTarget.Speed;
				DefaultMove.speed = Speed;
			}
			DashTarget = null;
			DashBullet = null;
			dashing = false;
			transform.position = targetPos;
			dashed = true;
			if (anim) {
				anim.SetBool (hDash, false);
			}
			if (RB) {
				RB.velocity = Vector3.zero;
			}
		} else {
			// If a ray toward the target meets the Player layer within 5000 units, the dash is
			// abandoned rather than carried into the player.
			Ray ray = new Ray (transform.position, toTarget);
			RaycastHit hit;
			LayerMask mask = 1 << LayerMask.NameToLayer ("Player");
			if (Physics.Raycast (ray.origin, ray.direction, out hit, 5000.0f, mask) && hit.collider != null) {
				DashTarget = null;
				DashBullet = null;
				dashing = false;
				dashed = true;
				if (anim) {
					anim.SetBool (hDash, false);
				}
				if (RB) {
					RB.velocity = Vector3.zero;
				}
			} else {
				if (RB) {
					RB.velocity = toTarget * DashSpeed;
					transform.rotation = Quaternion.LookRotation (RB.velocity.normalized, Vector3.up);
				}
			}
		}
	}
}
