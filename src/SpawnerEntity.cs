/*
 * Moves a pooled object along MovementDirection while a countdown runs, then fires an Explode
 * animation trigger. Animation events call SpawnAnimationTrigger, which spawns SpawningPrefab from
 * the SpawningPool pool and passes it to the one-shot callback, and AnimationEndTrigger, which
 * returns this object to the FieldObjects pool. Callers set the fields after a pool spawn resets
 * them, then call Activate.
 */
using BranoRix.Utilities;
using UnityEngine;

public class SpawnerEntity : MonoBehaviour
{
  public delegate void OnTargetSpawned( GameObject target );

  public Vector3 MovementDirection = Vector3.zero;
  public float Speed = 2.0f;
  public string SpawningPrefab = string.Empty;
  public string SpawningPool = string.Empty;
  public float AliveTimeMs = 0.0f;

  public OnTargetSpawned OnTargetSpawnedEvent;

  protected Timer aliveTimer = new Timer();
  protected Animator animator = null;
  protected int ExplodeHash = Animator.StringToHash("Explode");

  /// <summary>
  /// Fields revert to defaults here and in OnDespawned so a reused instance carries nothing over;
  /// the Animator is looked up once and cached.
  /// </summary>
  private void OnSpawned()
  {
    aliveTimer.Reset();

    MovementDirection = Vector3.zero;
    Speed = 2.0f;
    AliveTimeMs = 0.0f;
    SpawningPrefab = string.Empty;
    SpawningPool = string.Empty;
    OnTargetSpawnedEvent = null;

    if( null == animator )
    {
      animator = GetComponent<Animator>();
      if( null == animator )
      {
        Debug.LogError("Animator not found");
        return;
      }
    }
  }

  private void OnDespawned()
  {
    aliveTimer.Reset();

    MovementDirection = Vector3.zero;
    Speed = 2.0f;
    AliveTimeMs = 0.0f;
    SpawningPrefab = string.Empty;
    SpawningPool = string.Empty;
    OnTargetSpawnedEvent = null;
  }
	
	// Update is called once per frame
	void Update()
  {
    // Position advances only while aliveTimer reports started, which Activate begins.
    if( false == aliveTimer.Started() )
    {
      return;
    }

    if( aliveTimer.Tick( Time.deltaTime ) )
    {
      aliveTimer.Reset();
      if( animator )
      {
        animator.SetTrigger( ExplodeHash );
      }
    }

    transform.position += MovementDirection * Speed * Time.deltaTime;
  }

  #region AnimationHelpers
  protected void SpawnAnimationTrigger()
  {
    Transform trans = PathologicalGames.PoolManager.Pools[SpawningPool].Spawn( SpawningPrefab, transform.position, Quaternion.identity );
    if( null == trans )
    {
      Debug.LogError("Could not spawn " + SpawningPrefab );
      return;
    }

    GameObject spawnedOne = trans.gameObject;

    if( OnTargetSpawnedEvent != null )
    {
      OnTargetSpawnedEvent( spawnedOne );
      // Cleared after the call, so each assigned callback fires at most once.
      OnTargetSpawnedEvent = null;
    }
  }
  
  protected void AnimationEndTrigger()
  {
    // The despawn always goes to FieldObjects, whatever SpawningPool names.
    PathologicalGames.PoolManager.Pools["FieldObjects"].Despawn( transform );
  }
  #endregion //AnimationHelpers

  #region EventCallbacks
  public void Activate()
  {
    aliveTimer.Start( AliveTimeMs );
  }
  #endregion //EventCallbacks
}
