/*
 * Base for bosses; bullet hits pass damage here, ignored by default.
 */
using UnityEngine;

public class BossBehaviour : MonoBehaviour {

	public virtual void OnCollidedWithBullet(int damage) { }
}
