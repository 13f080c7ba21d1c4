/*
 * Steers a rigidbody toward the session's player on each physics step, or straight away from it
 * once the player is no longer alive, and turns the object to face that heading. Horizontal
 * velocity is pushed toward direction times speed, and vertical velocity is left to physics.
 */
using UnityEngine;

public class MoveTowardsPlayer : MonoBehaviour
{
    private PlayerBehavior _player;
    private Rigidbody _rb;
    public float speed;
    public float maxVelocityChange = 10.0f;

    // Use this for initialization
    void Start()
    {
        _player = GameSession.Current.Player;
        _rb = GetComponent<Rigidbody>();
    }

    public void FixedUpdate()
    {
        Vector3 targetDir = Vector3.zero;
        if (_player.Alive)
            targetDir = _player.transform.position - transform.position;
        else
            targetDir = transform.position - _player.transform.position;
        targetDir.Normalize();
        Vector3 currentVelocity = _rb.velocity;
        // Example: a target of 5 along x against a current velocity of 0 gives a change of 5,
        // which the clamp below keeps because it is under 10; the whole change then lands in one
        // step as a VelocityChange.
        Vector3 velocityChange = (targetDir * speed) - currentVelocity;
        velocityChange.x = Mathf.Clamp(velocityChange.x, -maxVelocityChange, maxVelocityChange);
        velocityChange.z = Mathf.Clamp(velocityChange.z, -maxVelocityChange, maxVelocityChange);
        velocityChange.y = 0;
        _rb.AddForce(velocityChange, ForceMode.VelocityChange);

        transform.rotation = Quaternion.LookRotation(targetDir, transform.up);
    }
}
