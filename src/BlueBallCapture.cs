using UnityEngine;

/// <summary>
/// The bubble around a captured enemy: its children are the bubble's visuals, shown while the enemy
/// is caught and hidden otherwise.
/// </summary>
public class BlueBallCapture : MonoBehaviour
{
    public void Capture()
    {
        SetVisible(true);
    }

    /// <summary>
    /// The bubble bursts: the enemy was killed or absorbed.
    /// </summary>
    public void Pop()
    {
        SetVisible(false);
    }

    /// <summary>
    /// The enemy hit the player and is leaving, uncaught.
    /// </summary>
    public void Attack()
    {
        SetVisible(false);
    }

    /// <summary>
    /// Back to no bubble for a pooled reuse.
    /// </summary>
    public void Reset()
    {
        SetVisible(false);
    }

    private void SetVisible(bool visible)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(visible);
        }
    }
}
