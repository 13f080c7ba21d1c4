/*
 * Runs a boss that cycles through patrol, barf and idle phases. Spawn resets the animator
 * parameters, hooks LaughDone to state exits and sizes MovementBounds, a rectangle around the
 * player, from a camera ray. In Update, while SpawnIntervalTimer runs the boss walks corner to
 * corner; when it expires the boss turns to the player with Barfing set, a call to Turned then
 * raises Barf, and BarfOpen runs SpawnMobs, which launches spawners, starts IdleTimer and may
 * start a laugh that pauses Update. When IdleTimer ends the boss turns toward the next corner and
 * the interval restarts.
 */
using BranoRix.Utilities;
using RalraRix.Data;
using System;
using UnityEngine;

public class BigGreenBehaviour : EnemyBehavior
{
    /// <summary>
    /// True while a laugh plays; Update returns early until LaughDone clears it.
    /// </summary>
    protected bool WaitLaugh = false;

    /// <summary>
    /// Animator parameter hashes, computed once so each SetBool call skips a string lookup.
    /// </summary>
    protected int hAngry = Animator.StringToHash("Angry");
    protected int hLowHP = Animator.StringToHash("LowHP");
    protected int hMove = Animator.StringToHash("Move");
    protected int hLaugh = Animator.StringToHash("Laugh");
    protected int hDeath = Animator.StringToHash("Death");
    protected int hBarf = Animator.StringToHash("Barf");
    protected int hTurnLeft = Animator.StringToHash("TurnLeft");
    protected int hTurnRight = Animator.StringToHash("TurnRight");

    /// <summary>
    /// Times the patrol before a barf. Spawn starts it at a fifth of spawnIntervalDelay (5000 / 5 =
    /// 1000), and later starts use the full delay.
    /// </summary>
    protected Timer SpawnIntervalTimer = new Timer();
    protected float spawnIntervalDelay = 5000f;

    /// <summary>
    /// Times the pause after a barf; when it ends the boss heads for the next corner.
    /// </summary>
    protected Timer IdleTimer = new Timer();
    protected float idleTime = 2000f;

    protected int SpawnCount = 5;

    private GameObject player;


    /// <summary>
    /// Index from 0 to 3 of the patrol corner being walked to, advanced in DirToNextcorner.
    /// </summary>
    protected int MovementCornerTarget = 0;

    /// <summary>
    /// Flat patrol rectangle with a y size of zero, set in Spawn.
    /// </summary>
    protected Bounds MovementBounds = new Bounds();

    /// <summary>
    /// Turning blocks walking until the turn finishes. TurningLeft records which of TurnLeft or
    /// TurnRight was raised.
    /// </summary>
    protected bool Turning = false;
    protected bool TurningLeft = false;

    /// <summary>
    /// Set when a turn toward the player starts, so Turned raises Barf once that turn ends.
    /// </summary>
    protected bool Barfing = false;

    public override void Spawn( PropertyMap properties )
    {
        base.Spawn( properties );

        SpawnIntervalTimer.Start( spawnIntervalDelay/5.0f );

        // Clears every parameter and forces the Idle state on layer 0, so a reused boss starts
        // without leftover death or turn flags.
        anim.SetBool( hAngry, false );
        anim.SetBool( hLowHP, false );
        anim.SetBool( hMove, false );
        anim.SetBool( hLaugh, false );
        anim.SetBool( hDeath, false );
        anim.SetBool( hBarf, false );
        anim.SetBool( hTurnLeft, false );
        anim.SetBool( hTurnRight, false );
        anim.Play( "Idle", 0 );

        // Ray through the screen origin, the bottom-left pixel, used below to find where the view
        // meets the Touch layer.
        Ray play = Camera.main.ScreenPointToRay( new Vector3( 0, 0, 0 ) );

        if( player == null )
            player = GameObject.FindGameObjectWithTag( "Player" );

        var behav = anim.GetBehaviour<AnimatorStateDelegates>();
        if( null != behav )
        {
            // A pooled boss spawns again on the same animator, so the handler is added only once.
            behav.StateExit -= LaughDone;
            behav.StateExit += LaughDone;
        }
        
        // Without a player the rectangle is 10 by 8 around the world origin, giving corners at x
        // ±5 and z ±4.
        if( player == null )
        {
            Debug.LogWarning( "Could not find player" );
            MovementBounds = new Bounds( Vector3.zero, new Vector3( 10.0f, 0.0f, 8.0f ) );
        }
        else 
        {
            RaycastHit hit;
            // Only colliders on the Touch layer are tested. A miss keeps the 10 by 8 size but
            // centres it on the player.
            if( !Physics.Raycast( play, out hit, 10000000000000000000f, 1 << LayerMask.NameToLayer( "Touch" ) ) )
            {
                Debug.LogWarning( "Could not find touch layer" );
                MovementBounds = new Bounds( player.transform.position, new Vector3( 10.0f, 0.0f, 8.0f ) );
            }
            else 
            {
                var topRight = hit.point;

                // The hit point is moved to the player's height so the rectangle lies flat.
                topRight.y = player.transform.position.y;

                var extents = topRight - player.transform.position;

                // The hit point becomes a corner: with the player at the origin and a hit at (5,
                // 3, 4), extents are (5, 0, 4) and size is (10, 0, 8), so the corners sit at x ±5
                // and z ±4.
                MovementBounds = new Bounds( player.transform.position, extents * 2.0f );
            }
            
        }
        
    }

    /// <summary>
    /// Ends the laugh pause. It runs whenever the animator state holding that
    /// AnimatorStateDelegates instance exits.
    /// </summary>
    protected void LaughDone( Animator animator, AnimatorStateInfo state, int layer )
    {
        WaitLaugh = false;
    }

    /// <summary>
    /// Starts a spawn wave through SpawnMobs.
    /// </summary>
    protected void BarfOpen()
    {
        SpawnMobs();
    }

    /// <summary>
    /// Ends a turn by clearing both turn parameters and Turning, then raises Barf if this was the
    /// turn toward the player.
    /// </summary>
    protected void Turned()
    {
        anim.SetBool( hTurnLeft, false );
        anim.SetBool( hTurnRight, false );

        Turning = false;

        if( Barfing )
        {
            anim.SetBool( hBarf, true );
        }
    }

    /// <summary>
    /// Restarts the spawn interval, clears the barf, then launches SpawnCount spawners on ballistic
    /// arcs. If no player is found it returns before spawning and before starting IdleTimer.
    /// </summary>
    protected void SpawnMobs()
    {
        SpawnIntervalTimer.Start( spawnIntervalDelay );

        Barfing = false;
        _anim.SetBool( hBarf, false );

        if( player == null ) player = GameObject.FindGameObjectWithTag( "Player" );

        if( player == null ) return;

        float minRadius = 8.0f;
        float maxRadius = 15.0f;

        for( int i = 0; i < SpawnCount; ++i )
        {
            // The int overload gives a whole-degree angle from 0 to 360. The distance is a float
            // from 8 to 15.
            float randomAngle = UnityEngine.Random.Range( 0, 361 );
            float randomDist = UnityEngine.Random.Range( minRadius, maxRadius );

            // Horizontal offset along world x and z, e.g. angle 90 with distance 10 gives (0, 0,
            // 10).
            var inLocalSpace = new Vector3( Mathf.Cos( randomAngle * Mathf.Deg2Rad ), 0, Mathf.Sin( randomAngle * Mathf.Deg2Rad ) ) * randomDist;

            // Launch elevation of 45 to 69 whole degrees, because the int Range excludes 70.
            float verticalAngle = Mathf.Deg2Rad * UnityEngine.Random.Range( 45, 70 );

            // Every mob leaves from 3 units in front of the boss and 1 unit above it.
            var startPos = transform.position + transform.forward * 3.0f + Vector3.up * 1.0f;

            var keyframeVelocity = PhysicsUtilities.CalculateBallisticInitialVelocity( 1.0f,
                startPos,
                inLocalSpace,
                verticalAngle );

            var spawner = (SlimeTools.IM.SpawnProjectile( "Spawner", startPos )) as EntitySpawner;

            if( spawner )
            {
                // One roll in five (a 4 out of 0 to 4) picks Enemy2. Spawned mobs give no score.
                spawner.EnemyID = UnityEngine.Random.Range( 0, 5 ) == 4 ? "Enemy2" : "Enemy";
                spawner.count = 1;
                spawner.SpawnedIsWorthScore = false;
                spawner.CalculateTrajectory( keyframeVelocity.normalized, keyframeVelocity.magnitude, 0 );
            }
        }

        IdleTimer.Start( idleTime );
        // A laugh also comes up one time in five and sets WaitLaugh, which halts Update until
        // LaughDone runs.
        if( UnityEngine.Random.Range( 0, 5 ) == 4 )
        {
            anim.SetTrigger( hLaugh );
            WaitLaugh = true;
            IdleTimer.Tick( 100000000000000000000f );
        }
    }

    protected void Start()
    {
    }

    /// <summary>
    /// Returns true for a left turn. In Unity's left-handed space, Cross(forward, dir) points down
    /// when dir lies to the left: forward (0,0,1) and dir (-1,0,0) give (0,-1,0) and a dot of -1. A
    /// target straight ahead or behind gives a dot of 0 and also counts as left.
    /// </summary>
    protected bool TurnDirection( Vector3 dir )
    {
        var forward = transform.forward;

        var cross = Vector3.Cross( forward, dir );

        var dot = Vector3.Dot( Vector3.up, cross );

        if( dot <= 0 ) return true;

        return false;
    }

    protected void Update()
    {
        // If the player is dead, the boss stops and clears every parameter each frame, ahead of
        // all other logic.
        if( GameSession.Current.Player != null &&
            GameSession.Current.Player.Alive == false )
        {
            RB.velocity = Vector3.zero;
            anim.SetBool( hAngry, false );
            anim.SetBool( hLowHP, false );
            anim.SetBool( hMove, false );
            anim.SetBool( hLaugh, false );
            anim.SetBool( hDeath, false );
            anim.SetBool( hBarf, false );
            anim.SetBool( hTurnLeft, false );
            anim.SetBool( hTurnRight, false );
            return;
        }

        if( Alive == false )
        {
            return;
        }

        if( WaitLaugh )
        {
            return;
        }

        // Idle phase: the boss stands still until the timer reports done. Then it turns toward its
        // next corner and restarts the spawn interval. If Turning is already set, the turn is
        // still under way, so MovementLogic finishes it.
        if( IdleTimer.Started() )
        {
            if( IdleTimer.Tick( Time.deltaTime ) ) 
            {
                if( Turning )
                {
                    MovementLogic();
                    return;
                }

                IdleTimer.Reset();
                    
                SpawnIntervalTimer.Start( spawnIntervalDelay );

                var dirR = DirToNextcorner();

                TurningLeft = TurnDirection( dirR );
                Turning = true;

                anim.SetBool( hMove, false );
                anim.SetBool( hTurnLeft, TurningLeft );
                anim.SetBool( hTurnRight, !TurningLeft );

                RB.velocity = Vector3.zero;
            }
        }
        else if( SpawnIntervalTimer.Started() )
        {
            // Patrol phase: the boss walks the corners until the timer reports done, then turns to
            // face the player with Barfing set so that Turned starts the barf.
            if( SpawnIntervalTimer.Tick( Time.deltaTime ) ) 
            {
                if( player == null ) player = GameObject.FindGameObjectWithTag( "Player" );

                // With no player to face yet it walks on until one is found.
                if( Turning || player == null )
                {
                    MovementLogic();
                    return;
                }

                SpawnIntervalTimer.Reset();

                var dir = ( player.transform.position - this.transform.position ).normalized;

                TurningLeft = TurnDirection( dir );
                Turning = true;

                anim.SetBool( hMove, false );
                Barfing = true;
                anim.SetBool( hTurnLeft, TurningLeft );
                anim.SetBool( hTurnRight, !TurningLeft );

                RB.velocity = Vector3.zero;
            }
            else 
            {
                MovementLogic();
            }
        }
        else if( player != null )
        {
            // With neither timer running, such as during a barf, the boss only eases its facing
            // toward the player.
            var dir = (player.transform.position - this.transform.position).normalized;

            // Slerp by deltaTime * 10 closes about a tenth of the gap per frame at 100 fps.
            transform.rotation = Quaternion.Slerp( transform.rotation, Quaternion.LookRotation( dir, Vector3.up ), Time.deltaTime * 10 );
        }
    }

    /// <summary>
    /// Each corner index maps to a pair of signs: 0 is (+x, -z), 1 is (-x, -z), 2 is (-x, +z) and 3
    /// is (+x, +z), so going 0, 1, 2, 3 walks the rectangle's edges in order. Corner y stays 0.
    /// </summary>
    protected Vector3 DirToNextcorner()
    {
        Vector3 corner = Vector3.zero;

        corner.x = MovementBounds.center.x + (MovementCornerTarget == 0 || MovementCornerTarget == 3 ? MovementBounds.extents.x : -MovementBounds.extents.x);
        corner.z = MovementBounds.center.z + (MovementCornerTarget == 3 || MovementCornerTarget == 2 ? MovementBounds.extents.z : -MovementBounds.extents.z);

        int next = (MovementCornerTarget + 1) % 4;

        var dist = Vector3.Distance( transform.position, corner );

        // Within 0.5 units the target advances and a turn toward the new corner starts. Reaching
        // corner 3 wraps back to 0 through % 4.
        if( dist < 0.5f )
        {
            MovementCornerTarget = next;
            
            Turning = true;
            Vector3 targetCorner = Vector3.zero;
            targetCorner.x = MovementBounds.center.x + (MovementCornerTarget == 0 || MovementCornerTarget == 3 ? MovementBounds.extents.x : -MovementBounds.extents.x);
            targetCorner.z = MovementBounds.center.z + (MovementCornerTarget == 3 || MovementCornerTarget == 2 ? MovementBounds.extents.z : -MovementBounds.extents.z);

            var dir = (targetCorner - transform.position).normalized;

            TurningLeft = TurnDirection( dir );
            anim.SetBool( hTurnLeft, TurningLeft );
            anim.SetBool( hTurnRight, !TurningLeft );

            return dir;
        }
        else
        {
            return (corner - transform.position).normalized;
        }
    }

    /// <summary>
    /// While turning, the boss rotates toward the corner in place with zero velocity. Turning ends
    /// once both turn parameters read false.
    /// </summary>
    protected void TurningLogic()
    {
        var dir = DirToNextcorner();

        if( Turning )
        {
            _anim.SetBool( hMove, false );
            if( !anim.GetBool( hTurnLeft ) && !anim.GetBool( hTurnRight ) )
            {
                Turning = false;
            }

            transform.rotation = Quaternion.Slerp( transform.rotation, Quaternion.LookRotation( dir, Vector3.up ), Time.deltaTime * 10 );
            RB.velocity = Vector3.zero;
            return;
        }
    }

    /// <summary>
    /// Walks toward the current corner while easing its facing, and hands over to TurningLogic
    /// while a turn is under way.
    /// </summary>
    protected void MovementLogic()
    {
        if( Turning )
        {
            TurningLogic();
            return;
        }

        var dir = DirToNextcorner();

        anim.SetBool( hMove, true );
        // Speed is 5 times the flattened direction, with vertical velocity set to zero.
        RB.velocity = new Vector3( dir.x, 0, dir.z ) * 5.0f;

        this.transform.rotation = Quaternion.Slerp( transform.rotation, Quaternion.LookRotation( dir, Vector3.up ), Time.deltaTime * 10 );
    }

    /// <summary>
    /// Does not call the base TakeDamage, so there is no punch-scale, and ignores hits once dead.
    /// The thresholds are fractions of MaxHealth: with 100, health 69 sets Angry and health 39
    /// swaps Angry for LowHP. ReduceHP clamps at 0, so Health == 0 is reached exactly.
    /// </summary>
    public override void TakeDamage( int Damage, Vector3 direction )
    {
        if( !Alive )
        {
            return;
        }

        ReduceHP( Damage );

        if( Health < MaxHealth * 0.4f )
        {
            anim.SetBool( hAngry, false );
            anim.SetBool( hLowHP, true );
        }
        else if( Health < MaxHealth * 0.7f )
        {
            anim.SetBool( hAngry, true );
        }

        if( Health == 0 )
        {
            Die();
        }
    }

    /// <summary>
    /// Clears every other parameter so only Death stays raised, marks the boss dead, and reports
    /// the kill, score and despawn to GameSession. It then returns the transform to the Enemies
    /// pool with a delay of 4.0.
    /// </summary>
    public override void Die()
    {
        anim.SetBool( hAngry, false );
        anim.SetBool( hLowHP, false );
        anim.SetBool( hMove, false );
        anim.SetBool( hLaugh, false );
        anim.SetBool( hBarf, false );
        anim.SetBool( hTurnLeft, false );
        anim.SetBool( hTurnRight, false );
        RB.velocity = Vector3.zero;
        anim.SetBool( hDeath, true );

        Alive = false;

        GameSession.Current.EnemyKilled( this, 0 );
        GameSession.Current.GainScore( new ScoreObject( _ScoreReward, _blobReward, ScoreFrom.BossKill, "Boss Down!" ) );
        GameSession.Current.EnemyDespawned( this );
        PathologicalGames.PoolManager.Pools["Enemies"].Despawn( this.transform, 4.0f );
    }
}
