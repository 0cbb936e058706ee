using UnityEngine;

/// <summary>
/// A piece of the battlefield that units steer around. Subclasses add themselves to the
/// NFieldObjects list of their kind when enabled and leave it when disabled.
/// </summary>
public class EnvironmentObject : MonoBehaviour
{
    public Transform Tf { get; private set; }

    /// <summary>
    /// Turning it off (a destroyed building, tower or summoner) disables it, which takes it out of
    /// its list; the object itself stays, since it may be the unit's own.
    /// </summary>
    public bool Enable
    {
        set { enabled = value; }
    }

    protected virtual void Awake()
    {
        Tf = transform;
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    /// <summary>
    /// Direction to push a unit at position away from this object: straight out from its centre on
    /// the ground plane.
    /// </summary>
    public virtual Vector3 GetPushDirection(Vector3 position, Vector3 moveDirection)
    {
        Vector3 direction = position - Tf.position;
        direction.y = 0f;
        return direction.normalized;
    }
}
