using UnityEngine;

public static class GreenEnemyUtilities {

	/// <summary>
	/// Centralized Green Enemy logic for interception
	/// </summary>
	/// <param name="interceptor">Interceptor.</param>
	/// <param name="DashRadius">Dash radius.</param>
	/// <param name="DashSpeed">Dash speed.</param>
	/// <param name="dashTarget">Dash target.</param>
	/// <param name="dashBullet">Dash bullet.</param>
	public static bool CheckForInterception(GameObject interceptor, float DashRadius, float DashSpeed, out EnemyBehavior dashTarget, out Projectile dashBullet) {
		// The outputs are null unless an interception is found.
		dashTarget = null;
		dashBullet = null;
			

		// Overlap tests are 3D; the distance check below applies the radius on the XZ plane only.
		Collider[] cols = Physics.OverlapSphere(interceptor.transform.position, DashRadius, 1 << LayerMask.NameToLayer("PlayerBullets"));
		for (int i = 0; i < cols.Length; i++) {
			if (cols[i].gameObject.activeSelf) {
				float Dist = BranoRix.Utilities.MathUtilities.DistanceXZ(interceptor.transform.position, cols[i].gameObject.transform.position);
				if (Dist <= DashRadius) {
					Projectile bullet = cols[i].gameObject.GetComponent<Projectile>();
					if (bullet == null)
						continue; //probably char bullet doesnt need to do anything

					// A negative dot means the bullet and the interceptor are moving toward each
					// other.
					float dot = Vector3.Dot(bullet.CurrentLinearVelocity.normalized, interceptor.GetComponent<Rigidbody>().velocity.normalized);
					if (dot < 0.0f) { //approaching

						RaycastHit hit;
						LayerMask mask = 1 << LayerMask.NameToLayer("Enemy");
						// The bullet's path is traced to the first enemy it would hit; that enemy
						// needs a Rigidbody so its velocity can be read.
						if (Physics.Raycast(bullet.transform.position, bullet.CurrentLinearVelocity.normalized, out hit, 9000f, mask) && hit.collider != null && hit.collider.gameObject != null && hit.collider.gameObject.GetComponent<Rigidbody>() != null) {

							if (hit.collider.gameObject == interceptor.gameObject)
								continue; //can't be self

							if (hit.collider.gameObject.GetComponent<GreenEnemy>() != null) {
								continue;  //ignore sibling dashers, it would be counterproductive
							}
						
							
							Vector3 bulletPos = bullet.transform.position;
							Vector3 predictedPos = Intercept(bulletPos, interceptor.transform.position, bullet.CurrentLinearVelocity, DashSpeed);
							Vector3 targetPos = hit.collider.transform.position;
							Vector3 diff = predictedPos - targetPos;

							float DashDist = BranoRix.Utilities.MathUtilities.DistanceXZ(predictedPos, hit.collider.transform.position);
							// Targets less than 0.6 units from the intercept point are left alone.
							if (DashDist > 0.6f) {
								float bulletDot = Vector3.Dot(diff.normalized, hit.collider.gameObject.GetComponent<Rigidbody>().velocity.normalized);
								// Dashes only when the intercept point lies ahead of where the
								// target is moving.
								if (bulletDot > 0.0f) { //and the targets velocity...
									dashTarget = hit.collider.GetComponent<EnemyBehavior>();
									dashBullet = bullet;
									return true;
								}
							}
						}
					}
				}
			}
		}

		return false;
	}


	/// <summary>
	/// Calculates the Intercept vector to best intercept a target, keeping the target's Y.
	/// </summary>
	/// <returns>The intercept.</returns>
	/// <param name="targetXYZ">Target X Y Z.</param>
	/// <param name="towerXYZ">Tower X Y Z.</param>
	/// <param name="targetVelocityXYZ">Target velocity X Y Z.</param>
	/// <param name="DashSpeed">Dash speed.</param>
	public static Vector3 Intercept(Vector3 targetXYZ, Vector3 towerXYZ, Vector3 targetVelocityXYZ, float DashSpeed)
	{
		// Solves on the XZ plane only; height is taken back from the target.
		Vector2 targetXdZ = new Vector2 (targetXYZ.x, targetXYZ.z);
		Vector2 towerXdZ = new Vector2 (towerXYZ.x, towerXYZ.z);
		Vector2 targetVelocityXdZ = new Vector2 (targetVelocityXYZ.x, targetVelocityXYZ.z);


		Vector2 targetToTower = (targetXdZ - towerXdZ);
		
		// Quadratic in time t for |P + V t - Q| = DashSpeed t: coefficient v = |V|² - s², b = 2
		// V·(P-Q), a = |P-Q|².
		float v = Vector2.Dot (targetVelocityXdZ, targetVelocityXdZ) - (DashSpeed * DashSpeed);
		
		float b = (2.0f * Vector2.Dot (targetVelocityXdZ, targetToTower));
		
		float a = Vector2.Dot (targetToTower, targetToTower);
		
		
		
		float minus_b_over_2_a = -b / (2.0f * v);
		// When the bullet is faster than the dash and the discriminant is negative, Sqrt returns
		// NaN; if the speeds are equal, v is zero and the division is by zero.
		float sqrt_term = Mathf.Sqrt ((b * b) - (4 * v * a)) / (2.0f * v);
		float x1 = minus_b_over_2_a - sqrt_term;
		float x2 = minus_b_over_2_a + sqrt_term;

		float t;
		
		// The smaller positive root is preferred. For example, a target at (10,0), still, with
		// dash speed 5 and the tower at the origin gives roots ±2; x2 of 2 is used, which is the
		// correct meeting time.
		if (x1 > x2 && x2 > 0.0f)
			t = x2;
		else
			t = x1;
		
		
		// The intercept point is where the target will be at time t.
		Vector2 move = targetXdZ + (targetVelocityXdZ * t);

		return new Vector3(move.x, targetXYZ.y, move.y);
	}
}
