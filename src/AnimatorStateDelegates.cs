/*
 * Turns Unity's animator state callbacks into public delegate fields, so components can subscribe
 * at runtime instead of subclassing; BigGreenBehaviour attaches to StateExit this way.
 */
using UnityEngine;

public class AnimatorStateDelegates : StateMachineBehaviour
{
    public delegate void StateEvent(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);

    /// <summary>
    /// These are plain delegate fields, so assigning with = replaces every existing subscriber.
    /// </summary>
    public StateEvent StateEnter;
    public StateEvent StateUpdate;
    public StateEvent StateExit;
    public StateEvent StateMove;
    public StateEvent StateIK;

    /// <summary>
    /// Each callback passes the animator, state info and layer on unchanged, and does nothing while
    /// its delegate has no subscribers.
    /// </summary>
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (StateEnter != null)
            StateEnter(animator, stateInfo, layerIndex);
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (StateUpdate != null)
            StateUpdate(animator, stateInfo, layerIndex);
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (StateExit != null)
            StateExit(animator, stateInfo, layerIndex);
    }

    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (StateMove != null)
            StateMove(animator, stateInfo, layerIndex);
    }

    override public void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (StateIK != null)
            StateIK(animator, stateInfo, layerIndex);
    }
}
