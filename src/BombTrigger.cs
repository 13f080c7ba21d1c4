/*
 * Drives a pooled bomb through its Animator. OnSpawned fires the Spawn trigger and re-enables the
 * 2D collider. Explode only raises a flag, which the next Update turns into the Explode trigger
 * with the collider switched off. After OnExplodeFinished, the bomb returns to the FieldObjects
 * pool.
 */
using PathologicalGames;
using UnityEngine;

public class BombTrigger : MonoBehaviour {
	protected int ExplodeHash = Animator.StringToHash("Explode");
	protected int SpawnHash = Animator.StringToHash("Spawn");
	protected int StateHash = Animator.StringToHash("BombPreSpawn");
	protected bool despawning = false;
	protected bool exploding = false;

	private Animator _animator;

	public bool IsExploding { get { return exploding; } }

	void OnSpawned() {
		if (null == _animator) {
			_animator = GetComponent<Animator> ();
			if (null == _animator) {
				Debug.LogError ("Could not find animator component");
				return;
			}
		}
		_animator.SetTrigger (SpawnHash);
		despawning = false;
		exploding = false;
		GetComponent<Collider2D> ().enabled = true;
	}

	public void Explode() {
		exploding = true;
	}

	public void OnExplodeFinished() {
		despawning = true;
	}

	// Update is called once per frame
	void Update () {
		if (null == _animator)
			return;

		if (exploding) {
			exploding = false;
			GetComponent<Collider2D> ().enabled = false;
			if (_animator) {
				_animator.SetTrigger (ExplodeHash);
			}
		}

		if (despawning) {
			// The despawn waits until layer 0 is in the BombPreSpawn state and is checked again
			// each frame until then.
			if (_animator.GetCurrentAnimatorStateInfo (0).shortNameHash == StateHash) {
				PoolManager.Pools ["FieldObjects"].Despawn (transform);
			}
		}
	}
}
