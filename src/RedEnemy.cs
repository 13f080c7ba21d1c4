/*
 * Runs a snake-like chain of enemies. A freshly spawned instance spawns ChildCount copies on its
 * first uncaptured update and leads them. Each frame the leader heads for the player, circling
 * once it has more than two followers. It sets each follower's velocity to chase the link ahead,
 * plus a sideways wave that the first follower generates and later followers replay 20 samples
 * behind their predecessor. Capture or contact with the player has the leader call BreakChain,
 * which splits the chain into new leader-led chains. Once captured, an enemy drifts toward the
 * player through clamped velocity changes.
 */
using System.Collections.Generic;
using UnityEngine;
using RalraRix.Data;
using BranoRix.Utilities;

public class RedEnemy : EnemyBehavior
{
    /// <summary>
    /// Set by BecomeLeader and cleared by BecomeSlave; only leaders run the chain movement in
    /// Update, and followers are moved entirely by their leader.
    /// </summary>
    protected bool IsLeader;
    protected bool SwappedSides;
    protected bool WasAbove;
    protected RedEnemy myLeader;            //Who we are following
    /// <summary>
    /// Gap below which a follower stops chasing the link ahead; it is set in Start from the
    /// collider's world bounds.
    /// </summary>
    protected float distance;

    [Range(0.0f, 15.0f)]
    public float WaveHeight = 1.0f;
    [Range(0.0f, 15.0f)]
    public float OscillationSpeed = 1.0f;

    /// <summary>
    /// Followers in chain order: index 0 follows this leader, and index i follows index i-1.
    /// </summary>
    protected List<RedEnemy> slaves = new List<RedEnemy>();    //Who we lead
    /// <summary>
    /// Direction of the wave made by Oscillate; in the chain, only the first follower's value is
    /// stepped.
    /// </summary>
    protected bool GoingUp = true;
    public bool CounterClockwise = true;
    /// <summary>
    /// Queue of sideways offsets. The first follower appends one per frame, and each later
    /// follower, once its predecessor holds 20, moves the oldest entry into its own queue, so the
    /// wave reaches each link 20 frames later.
    /// </summary>
    public List<float> MyPrevOscillation = new List<float>();
    protected int hFace = Animator.StringToHash("Face");
    public int ChildCount = 5;
    /// <summary>
    /// Set in Spawn and cleared on the first uncaptured Update, so children are spawned once per
    /// spawn; children are cleared at creation and never spawn their own.
    /// </summary>
    public bool isMaster = true;

    void Start()
    {
        SphereCollider col = GetComponent<SphereCollider>();
        // Bounds are the axis-aligned world box, so an unscaled sphere of radius 0.5 has extents
        // (0.5, 0.5, 0.5) and a gap of about 0.87.
        distance = col.bounds.extents.magnitude;
    }

    public override void Update()
    {
        base.Update();

        if (!IsCaptured)
        {
            if (isMaster)
            {
                isMaster = false;
                List<RedEnemy> childList = new List<RedEnemy>();
                for (int i = 0; i < ChildCount; ++i)
                {
                    if (Properties == null)
                    {
                        Logger.Log(Logger.Channel.Bratenor, "PROPERTIES IS NULL!");
                    }
                    // The cast assumes Properties spawns a RedEnemy. Null results are skipped, so
                    // the chain can be shorter than ChildCount.
                    RedEnemy child = (RedEnemy)SlimeTools.IM.SpawnEnemy(Properties, transform.position);
                    if (child != null)
                    {
                        child.isMaster = false;
                        child.SetLevel(this.Level);
                        childList.Add(child);
                    }
                }
                BecomeLeader(childList);
            }

            if (!IsCaptured && IsLeader)
            {
                //If no player, stop updating
                if (GameSession.Current.Player == null)
                {
                    return;
                }

                //We are a leader!
                Vector3 dir = Vector3.zero;
                Vector3 playerPos = GameSession.Current.Player.transform.position;
                Vector3 leaderDir = playerPos - transform.position;
                leaderDir.Normalize();

                // With more than two followers, the heading is the horizontal perpendicular to the
                // player direction plus half of that direction, normalized. That is about 63
                // degrees off a direct line, so the chain circles the player, and CounterClockwise
                // picks the side.
                if (slaves.Count > 2)
                {
                    Vector3 etra = Vector3.Cross(leaderDir, Vector3.up);
                    if (!CounterClockwise)
                        etra = -etra;
                    dir = etra;
                    dir += (leaderDir * 0.5f);
                    dir.Normalize();
                    Debug.DrawRay(transform.position, etra);
                } else
                {
                    dir = leaderDir;
                }
                Vector3 right = Vector3.Cross(dir, Vector3.up);
                Plane rightPlane = new Plane(right, transform.position);
                // Slerp with t = deltaTime * 10 turns a fraction of the remaining angle each
                // frame, for example 0.16 at 60 frames per second.
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(dir, Vector3.up), Time.deltaTime * 10.0f);
                Vector3 move = dir * (Speed + SpeedValue);
                RB.velocity = move;

                // Loop through the slaves from the end to the beginning
                for (int i = slaves.Count - 1; i >= 0; --i)
                {
                    // Walking backwards lets each follower take the oldest sample from its
                    // predecessor's queue before that predecessor appends this frame's sample,
                    // which keeps the queue lengths steady.
                    RedEnemy pursueTarget = null;
                    if (i == 0)
                        pursueTarget = this;
                    else
                        pursueTarget = slaves[i - 1]; 
                    Vector3 slaveDir = (pursueTarget.transform.position - slaves[i].transform.position).normalized;
                    Vector3 slaveRight = Vector3.Cross(slaveDir.normalized, Vector3.up);
                    // Only this plane's normal, the follower's horizontal right direction, feeds
                    // the sideways wave below.
                    Plane slaveRightPlane = new Plane(slaveRight, transform.position);

                    Vector3 oscTarget = slaves[i].transform.position - Vector3.Dot(slaves[i].transform.position, slaveRightPlane.normal) * slaveRightPlane.normal;
                    Vector3 mView = pursueTarget.transform.position - slaves[i].transform.position;
                    // Chase speed grows with the square of the gap: a gap of 2 with Speed 3 gives
                    // 12 units per second, so stretched links close quickly.
                    move = slaveDir.normalized * mView.magnitude * mView.magnitude * Speed;

                    Vector3 slaveMove = move;
                    // Inside distance the follower stops advancing and keeps its facing, but the
                    // sideways wave below is still added.
                    if (mView.magnitude < distance)
                    {
                        slaveMove = Vector3.zero;
                    }
                    else
                    {
                        slaves[i].transform.rotation = Quaternion.Slerp(slaves[i].transform.rotation, Quaternion.LookRotation(pursueTarget.transform.position - slaves[i].transform.position, Vector3.up), Time.deltaTime * 10.0f);
                    }

                    // The first follower extends the wave from its own last sample. Later
                    // followers replay their predecessor's oldest sample and add nothing sideways
                    // until that queue holds 20 entries.
                    if (i == 0)
                    {
                        float newOsc = 0.0f;
                        if (slaves[i].MyPrevOscillation.Count > 0)
                            newOsc = slaves[i].MyPrevOscillation[slaves[i].MyPrevOscillation.Count - 1];
                        newOsc = slaves[i].Oscillate(newOsc, slaveRightPlane, WaveHeight, OscillationSpeed);
                        slaves[i].MyPrevOscillation.Add(newOsc);
                        slaveMove += (slaveRightPlane.normal * newOsc);
                    } else if (pursueTarget.MyPrevOscillation.Count >= 20)
                    {
                        slaveMove += (slaveRightPlane.normal * pursueTarget.MyPrevOscillation[0]);
                        slaves[i].MyPrevOscillation.Add(pursueTarget.MyPrevOscillation[0]);
                        pursueTarget.MyPrevOscillation.RemoveAt(0);
                    }
                    // The last slave's samples have no consumer, so only its latest 20 are kept.
                    if (i == slaves.Count - 1 && slaves[i].MyPrevOscillation.Count > 20)
                        slaves[i].MyPrevOscillation.RemoveAt(0);
                    // Velocity is assigned outright, so a follower's motion is decided entirely
                    // here each frame.
                    slaves[i].RB.velocity = slaveMove;
                }
            }
        }
        else
        {
            // Captured enemies leave the chain logic and steer toward the player instead.
            this.MoveTowardsPlayer();
        }
    }

    private void MoveTowardsPlayer()
    {
        Vector3 targetDir = Vector3.zero;

        PlayerBehavior player = GameSession.Current.Player;
        if (player != null && player.Alive == true)
            targetDir = GameSession.Current.Player.transform.position - transform.position;

        // With no live player, targetDir stays zero, so the correction only brakes horizontal
        // velocity by at most 1 per axis each frame.
        targetDir.Normalize();
        var currentVelocity = RB.velocity;
        var velocityChange = (targetDir * Speed) - currentVelocity;
        velocityChange.x = Mathf.Clamp(velocityChange.x, -1.0f, 1.0f);
        velocityChange.z = Mathf.Clamp(velocityChange.z, -1.0f, 1.0f);
        velocityChange.y = 0;
        RB.AddForce(velocityChange, ForceMode.VelocityChange);
    }

    /// <summary>
    /// Makes a triangle wave. Current moves by deltaTime * oscillationSpeed, and the direction
    /// flips once it passes plus or minus waveHeight, overshooting by up to one step. Example:
    /// waveHeight 1, speed 2 and deltaTime 0.02 give steps of 0.04 that turn back after Current
    /// exceeds 1.
    /// </summary>
    protected float Oscillate(float Current, Plane rightPlane, float waveHeight, float oscillationSpeed)
    {
        if (GoingUp)
        {
            if (Current > waveHeight)
            {
                GoingUp = false;
            }
        }
        else if (Current < -waveHeight)
        {
            GoingUp = true;
        }
        return (Current + ((GoingUp ? 1.0f : -1.0f) * Time.deltaTime * oscillationSpeed));
    }

    /// <summary>
    /// Takes newSlaves in order, skipping nulls, and stacks them on this position with one shared
    /// wave direction and empty histories. Wave height, wave speed and circling side are then
    /// re-rolled; the integer Random.Range(0, 2) returns 0 or 1, so each flip is even.
    /// </summary>
    public void BecomeLeader(List<RedEnemy> newSlaves)
    {
        myLeader = null;
        IsLeader = true;
        slaves.Clear();
        bool startGoingUp = Random.Range(0, 2) == 0;
        for (int i = 0; i < newSlaves.Count; ++i)
        {
            if (newSlaves[i] == null)
                continue;
            slaves.Add(newSlaves[i]);
            newSlaves[i].BecomeSlave(this);
            newSlaves[i].transform.position = transform.position;
            newSlaves[i].GoingUp = startGoingUp;
            newSlaves[i].MyPrevOscillation.Clear();
        }
        OscillationSpeed = Random.Range(1.0f, 7.0f);
        WaveHeight = Random.Range(1.0f, 5.0f);
        CounterClockwise = Random.Range(0, 2) == 0;
        if (anim)
        {
            anim.SetBool(hFace, true);
        }
    }

    /// <summary>
    /// Clearing slaves means a follower drives no chain until it becomes a leader again.
    /// </summary>
    public void BecomeSlave(RedEnemy e)
    {
        IsLeader = false;
        myLeader = e;
        slaves.Clear();
    }

    /// <summary>
    /// Called on a leader with the chain member that was hit; with no followers it does nothing.
    /// </summary>
    public void BreakChain(RedEnemy hitTarget)
    {
        Logger.Log(Logger.Channel.Bratenor, gameObject.name + " " + hitTarget.gameObject.name + " " + slaves.Count);
        if (slaves.Count < 1)
        {
            return;
        }
        // Leader hit: the first follower is pushed 1.5 units away and leads the rest, and this
        // leader keeps none.
        if (hitTarget == this)
        {
            if (slaves.Count > 0)
            {
                List<RedEnemy> list = new List<RedEnemy>();
                for (int i = 1; i < slaves.Count; ++i)
                {
                    list.Add(slaves[i]);
                }

                Vector3 fromVec = slaves[0].transform.position - hitTarget.transform.position;
                fromVec.Normalize();
                slaves[0].transform.position += fromVec * 1.5f;

                slaves[0].BecomeLeader(list);
            }
            slaves.Clear();
        } else if (hitTarget == slaves[slaves.Count - 1])
        {
            // Tail hit: the tail is simply dropped from the chain.
            slaves.RemoveAt(slaves.Count - 1);
        } else
        {
            // Middle hit, e.g. followers A,B,C,D,E with C hit: this leader keeps A,B, and E leads
            // D, with followers listed from the tail toward the break. The hit member joins
            // neither group. If hitTarget is absent, IndexOf gives -1, so this leader keeps none
            // and the tail leads all the rest.
            int index = slaves.IndexOf(hitTarget);
            List<RedEnemy> right = new List<RedEnemy>();
            List<RedEnemy> left = new List<RedEnemy>();
            RedEnemy reserve = slaves[slaves.Count - 1];
            for (int i = 0; i < index; ++i)
            {
                right.Add(slaves[i]);
            }
            for (int i = slaves.Count - 2; i > index; --i)
            {
                left.Add(slaves[i]);
            }

            Vector3 fromVec = this.transform.position - hitTarget.transform.position;
            fromVec.Normalize();
            // This leader moves before its group is stacked on it. The tail moves only after
            // BecomeLeader, which leaves its group at the tail's old spot, 1.5 units behind it.
            this.transform.position += fromVec * 1.5f;

            BecomeLeader(right);
            reserve.BecomeLeader(left);

            fromVec = reserve.transform.position - hitTarget.transform.position;
            fromVec.Normalize();
            reserve.transform.position += fromVec * 1.5f;
        }
        if (hitTarget.anim)
        {
            hitTarget.anim.SetBool(hBubblify, true);
        }
    }

    /// <summary>
    /// Resetting here makes a reused instance build a new chain on its next uncaptured Update.
    /// </summary>
    public override void Spawn(PropertyMap properties)
    {
        base.Spawn(properties);
        slaves.Clear();
        isMaster = true;
    }

    public override void Despawn()
    {
        base.Despawn();
    }

    protected override void GetCaptured()
    {
        Vector3 player = GameSession.Current.Player.transform.position;
        Vector3 playerDir = player - transform.position;
        playerDir.Normalize();

        // Velocity is aimed at the player before the chain is broken. A follower asks its leader
        // to cut it out, while a leader splits its own chain.
        RB.velocity = playerDir * Speed;

        if (myLeader != null)
        {
            myLeader.BreakChain(this);
        }
        else
        {
            BreakChain(this);
        }
        base.GetCaptured();
    }

    public override void CollideWithPlayer()
    {
        // Contact while uncaptured breaks the chain at this enemy. A follower also forgets its
        // leader so a later contact cannot break the chain again, and a lone leader does nothing.
        if (!isCaptured)
        {
            if (myLeader != null)
            {
                myLeader.BreakChain(this);
                myLeader = null;
            }
            else if (slaves.Count > 0)
            {
                BreakChain(this);
            }
        }
    }
}
