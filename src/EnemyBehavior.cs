/*
 * Shared base for pooled enemies. Spawn loads stats from a PropertyMap, resets capture, animator
 * and collider state, and registers with the GameSession. When damage drops Health to zero, the
 * enemy is first captured in a bubble; a later such hit kills it. Touching the player while free
 * hurts the player, and touching while captured heals and rewards the player. Both cases despawn
 * the enemy.
 */
using UnityEngine;
using PathologicalGames;
using BranoRix.Utilities;
using RalraRix.Data;

public class EnemyBehavior : ActorBehavior
{
	protected Animator _anim;

	protected Collider _coll;

	protected bool isCaptured;

	/// <summary>
	/// Temporary boost added on top of _Speed. TemporarySpeedBoost sets it, and Update zeroes it
	/// when SpeedTimer finishes.
	/// </summary>
	protected float SpeedValue;

	public bool AllowPushback;

	protected int hBubblify = Animator.StringToHash ("Bubblify");

	protected int hPopped = Animator.StringToHash ("Popped");

	protected int hAbsorbed = Animator.StringToHash ("Absorbed");

	protected int hAttack = Animator.StringToHash ("Attack");
	protected int _bubbleHeal;

	protected int _SpecialGain;
	protected int _ScoreReward;
	protected int _damage = 10;

	protected BlueBallCapture _Capture;

	protected float _Speed = 2f;

	protected Timer SpeedTimer = new Timer ();
	protected int Level = 1;

	public bool IsWorthScore = true;

	public Animator anim {
		get {
			if (_anim == null) {
				_anim = GetComponentInChildren<Animator> ();
			}
			return _anim;
		}
	}

	protected Collider coll {
		get {
			if (null == _coll) {
				_coll = GetComponent<Collider> ();
			}
			return _coll;
		}
	}

	public bool IsCaptured { get { return isCaptured; } }

	/// <summary>
	/// Reads base plus boost but writes only the base. With _Speed 2 and a boost of 1.5, Speed
	/// reads 3.5; assigning 4 makes it read 5.5 until the boost ends.
	/// </summary>
	public float Speed {
		get { return _Speed + SpeedValue; }
		set { _Speed = value; }
	}

	public int BlobReward { get; private set; }

	protected int _blobReward;

	public BlueBallCapture Capture {
		get {
			if (_Capture == null) {
				_Capture = GetComponentInChildren<BlueBallCapture> ();
			}
			return _Capture;
		}
	}

	public override void TakeDamage (int Damage, Vector3 direction) {
		base.TakeDamage (Damage, direction);
		// Health is left as is, so the hit that brings it to zero bubbles the enemy, and a later
		// hit while captured kills it. The bubble is turned to face away from the hit, flattened
		// onto the XZ plane.
		if (Health <= 0) {
			Debug.Log("Health remaining: " + Damage);
			if (!isCaptured) {
				//normal damage taken monster not yet absorbed
				Vector3 look = -direction;
				look.y = 0;
				look.Normalize();
				Capture.transform.rotation = Quaternion.LookRotation(look, Vector3.up);
				GetCaptured();
			} else {
				//monster has been absorbed
				Die(); 
			}
		}
	}

	public virtual void Update () {
		if (SpeedTimer.Started() && SpeedTimer.Tick(Time.deltaTime)) {
			SpeedValue = 0;
			SpeedTimer.Reset();
			MoveTowardsPlayer moveTowards = GetComponent<MoveTowardsPlayer>();
			if (moveTowards != null) {
				moveTowards.speed = Speed;
			}
		}
	}

	/// <summary>
	/// Adds 5 health, 2 damage and 0.1 speed per level; level 3 gives +15, +6 and +0.3. SetStats
	/// overwrites all three, so this must run after Spawn to take effect.
	/// </summary>
	public virtual void SetLevel (int level) {
		Level = level;
		MaxHealth += 5 * level;
		_damage += 2 * level;
		_Speed += 0.1f * level;
	}

	protected virtual void GetCaptured ()
	{
		isCaptured = true;
		anim.SetBool (hBubblify, true);
		if (Capture != null) {
			Capture.Capture ();
		}
		if (Sounds) {
			Sounds.PlaySound("Captured");
		}
		RB.velocity = Vector3.zero;
		// The session hears EnemyDespawned at capture time, while the object remains until it is
		// absorbed or popped.
		GameSession.Current.EnemyDespawned (this);
	}

	public override void Despawn ()
	{
		PoolManager.Pools ["Enemies"].Despawn (transform);
	}

	public virtual void OnDespawned() {
		if (GameSession.Current != null) {
			GameSession.Current.EnemyDespawned (this);
		}
	}

	public virtual void Die ()
	{
		GameSession.Current.EnemyKilled (this, 2);
		if (Sounds) {
			Sounds.PlaySound("Death");
		}
		if (anim) {
			anim.SetBool (hPopped, true);
		}
		if (Capture) {
			Capture.Pop ();
		}

		// The collider is turned off so nothing touches the enemy during the 2 second wait before
		// it returns to the Enemies pool.
		if (coll) {
			coll.enabled = false;
		}
		PathologicalGames.PoolManager.Pools ["Enemies"].Despawn (transform, 2.0f);
	}

	public override void Spawn (PropertyMap properties) {
		base.Spawn(properties);

		if (Capture != null) {
			Capture.Reset();				
			}
		
		SetStats (properties);

		// Set after SetStats so the refill uses the newly loaded MaxHealth.
		Health = MaxHealth;
		isCaptured = false;
		if (anim) {

			anim.Play("Move", 0);
			anim.SetBool (hBubblify, false);
			anim.SetBool (hPopped, false);
			anim.SetBool (hAbsorbed, false);
			anim.SetBool (hAttack, false);
		}
		if (coll) {
			coll.enabled = true;
		}
		GameSession.Current.EnemySpawned (this);
	}

	protected virtual void SetStats (PropertyMap properties) {
		MaxHealth = properties.GetProperty<int> ("MaxHealth");
		_Speed = properties.GetProperty<float> ("Speed");
		_damage = properties.GetProperty<int> ("Damage");
		_bubbleHeal = properties.GetProperty<int> ("BubbleHealValue");
		_SpecialGain = properties.GetProperty<int> ("SpecialGain");
		_ScoreReward = properties.GetProperty<int> ("ScoreReward");
		_blobReward = properties.GetProperty<int> ("BlobReward");
		MoveTowardsPlayer moveTowards = GetComponent<MoveTowardsPlayer>();
		if (moveTowards != null) {
			moveTowards.speed = Speed;
		}

	}

	public virtual void CollideWithPlayer() { }

	/// <summary>
	/// A new boost replaces the old value rather than adding to it, so boosts never stack. The
	/// mover is resynced at once.
	/// </summary>
	public void TemporarySpeedBoost(float value, float duration) {
		SpeedTimer.Start(duration);
		SpeedValue = value;
		MoveTowardsPlayer moveTowards = GetComponent<MoveTowardsPlayer>();
		if (moveTowards != null) {
			moveTowards.speed = Speed;
		}
	}

	protected virtual void OnCollisionEnter (Collision collision)
	{
		if (!enabled || !gameObject.activeInHierarchy) return; //hack to work around the fact that collision callbacks dont automatically respect enabled status

		if (collision.collider.tag == "Player") {
			PlayerBehavior player = collision.collider.GetComponent<PlayerBehavior> ();
			// A free enemy attacks, hitting the player along the reversed first contact normal. A
			// captured one is absorbed and pays out heal, special and score. Both branches disable
			// the collider and despawn after 2 seconds.
			if (!isCaptured) {
				CollideWithPlayer();
				player.TakeDamage (_damage, -collision.contacts [0].normal);
				if (anim) {
					anim.SetBool (hAttack, true);
				}
				if (Sounds) {
					Sounds.PlaySound ("Attack");
				}
				if (coll) {
					coll.enabled = false;
				}
				if (Capture)
				{
					Capture.Attack();
				}
				
				
				PathologicalGames.PoolManager.Pools ["Enemies"].Despawn (transform, 2.0f);
			} else {
				CollideWithPlayer ();
				player.GainHP (_bubbleHeal);
				player.GainSpecial (_SpecialGain);
				GameSession.Current.GainScore (new ScoreObject (_ScoreReward, _blobReward, ScoreFrom.EnemyKill, string.Empty));
				GameSession.Current.EnemyKilled (this, 5);

				if (anim) {
					anim.SetBool (hAbsorbed, true);
				}
				if (Sounds) {
					Sounds.PlaySound ("Absorbed");
				}
				if (coll) {
					coll.enabled = false;
				}
				if (Capture) {
					Capture.Pop();
				}
				PathologicalGames.PoolManager.Pools ["Enemies"].Despawn (transform, 2.0f);
			}
		}
	}
}
