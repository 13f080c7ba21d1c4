using UnityEngine;

using BranoRix.Utilities;

public class LimitRigidbodyVelocity : MonoBehaviour {


    /* PARAMETER USED TO LIMIT THE VELOCITY OF THE RIGIDBODY */
    public float _MaxVelocity = 100.0f; // limit maximum velocity of the rigidbody

    /* UPDATE FUNCTION */
    private void LateUpdate() {

        // The shared static functor is refilled every frame, so the limit is set right before it
        // runs.
        PhysicsUtilities._staticLimitVelocityFunctor.SetData(_MaxVelocity);
        PhysicsUtilities.ExecutePhysicsFunctor(this.gameObject, PhysicsUtilities._staticLimitVelocityFunctor);

    }
}
