/*
 * Base per-update physics shared by the player, camera and golden components. It applies friction
 * on X and Z, then capped gravity on Y, then moves the transform by speed scaled by deltaTime. The
 * isColliding, isGrounded and isTouchingWall flags are written by collision callbacks and read
 * here on the following update.
 */
using Microsoft.Xna.Framework;
using Celeste.Mod.Celeste3DEngine;
using Monocle;

namespace Celeste.Mod.IxnoRo.Entities;

public class Movement(Monocle.Scene scene) : Behaviour {
    public Vector3 speed = Vector3.Zero;
    public Vector3 gravity = new Vector3(0, 0.2f, 0);
    public Vector3 launch = new Vector3(0, 8, 0);
    public Vector3 movementThisFrame = Vector3.Zero;

    public bool isColliding = false;
    public bool isGrounded = false;
    // 0 = Not touching, 1 = -X, 2 = +X, 3 = -Z, 4 = +Z
    public int isTouchingWall = 0;
    
    public const float baseFriction = 0.3f;
    public float frictionMultiplier;

    public Monocle.Scene scene = scene;

    public override void Update(float deltaTime) {
        base.Update(deltaTime);

        // Friction
        if (isColliding) {
            // Doubled friction while colliding makes X/Z speed decay twice as fast: 0.6 per update
            // instead of 0.3.
            frictionMultiplier = 2.0f;
        }
        else {
            frictionMultiplier = 1.0f;
        }
        
        ApplyFrictionX();
        ApplyFrictionZ();
            
        // Gravity
        if (isTouchingWall != 0 && speed.Y > -5) {
            // Gravity is stored as positive Y and subtracted. The fall speed stops growing once it
            // passes -5 while touching a wall, or -10 otherwise. With 0.2 per step, it can end up
            // at most one step past the cap.
            speed -= gravity;
        }
        else if (isTouchingWall == 0 && speed.Y > -10) {
            speed -= gravity;
        }
        
        // Movement
        movementThisFrame = speed;
        
        if (movementThisFrame != Vector3.Zero) {
            // Speed itself stays unscaled; only the copy in movementThisFrame is multiplied by
            // deltaTime before being passed to MoveBy.
            movementThisFrame *= deltaTime;
            gameObject.transform.MoveBy(movementThisFrame);
        } 

    }
    
    public void Launch() {
        speed += launch;
    }

    public void ApplyFrictionZ() {
        // Speeds inside [-1, 1] snap to zero instead of shrinking; e.g. 1.2 becomes 0.9 with
        // multiplier 1, then 0 on the next call.
        if (speed.Z > 1.0f) {
            speed.Z -= baseFriction * frictionMultiplier;
        }
        else if (speed.Z < -1.0f) {
            speed.Z += baseFriction * frictionMultiplier;
        }
        else {
            speed.Z = 0f;
        }
    }

    public void ApplyFrictionX() {
        if (speed.X > 1.0f) {
            speed.X -= baseFriction * frictionMultiplier;
        }
        else if (speed.X < -1.0f) {
            speed.X += baseFriction * frictionMultiplier;
        }
        else {
            speed.X = 0f;
        }
    }
    
}
