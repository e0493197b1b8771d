/*
 * Makes a collected object trail another object. Gravity is zeroed, and while pickedUp is false
 * the object stays put. Once pickedUp is set, each update moves it 5% of the way toward the
 * tracked object's current position.
 */
using Celeste.Mod.Celeste3DEngine;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod.IxnoRo.Entities;

public class GoldenMovement : Movement {
    public GameObject trackedObject;
    public bool pickedUp;
    
    public GoldenMovement(Monocle.Scene scene) : base(scene) {
        gravity = Vector3.Zero;
        pickedUp = false;
    }
    
    public GoldenMovement(GameObject trackedObject, Scene scene) : this(scene) {
        this.trackedObject = trackedObject;
        pickedUp = false;
    }
    
    public override void Update(float deltaTime) {
        base.Update(deltaTime);
        
        if (trackedObject != null && pickedUp) {
            // Lerp from the tracked position toward the object's own position with amount 0.95
            // keeps 95% of its own position; e.g. own x 0 and tracked x 10 gives 10 + (0 - 10) *
            // 0.95 = 0.5.
            Vector3 targetPos = Vector3.Lerp(trackedObject.transform.Position, gameObject.transform.Position, 0.95f);
            gameObject.transform.SetPosition(targetPos);
        }

    }
    
}
