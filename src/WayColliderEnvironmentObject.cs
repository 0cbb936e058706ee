/*
 * Registers itself in the field-object registry while enabled and, when asked for a push, returns
 * a sideways unit direction steering movement past it.
 */
using UnityEngine;

public class WayColliderEnvironmentObject : EnvironmentObject
{
    public WayColliderEnvironmentObject()
    {
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        FenbeTia.NFieldObjects.Instance.AddWayObject(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        FenbeTia.NFieldObjects.Instance.RemoveWayObject(this);
    }

    public override Vector3 GetPushDirection(Vector3 position, Vector3 moveDirection)
    {
        Vector3 direction = Vector3.Cross(moveDirection, Tf.position - position);
        // E.g. moving +z with the object at +x gives 1, so the push is -x, away from it.
        float lrDirection = Vector3.Dot(direction, Vector3.up);
        if (lrDirection > 0f) moveDirection = Vector3.Cross(moveDirection, Vector3.up);
        else moveDirection = -Vector3.Cross(moveDirection, Vector3.up);
        return moveDirection.normalized;
    }
}
