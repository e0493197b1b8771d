/*
 * Keeps a camera object at a fixed offset from another object. Gravity is zeroed, so the inherited
 * movement adds no drift. Each update then overwrites the position with the tracked object's
 * previous-frame position plus distance, once a target is set.
 */
using Celeste.Mod.Celeste3DEngine;
using Microsoft.Xna.Framework;

namespace Celeste.Mod.IxnoRo.Entities;

public class CameraMovement : Movement {
    public Vector3 distance = new Vector3(0, 6, -9);
    public GameObject trackedObject;

    public CameraMovement(Monocle.Scene scene) : base(scene) {
        gravity = Vector3.Zero;
    }

    public CameraMovement(GameObject trackedObject, Monocle.Scene scene) : this(scene) {
        // The target may also be assigned later through the public field; until then Update leaves
        // the position alone.
        this.trackedObject = trackedObject;
    }

    public override void Update(float deltaTime) {
        base.Update(deltaTime);

        if (trackedObject != null) {
            gameObject.transform.SetPosition(Vector3.Add(trackedObject.GetPositionLastFrame(), distance));
        }

    }
}
