/*
 * Player control layered on Movement. After the base physics runs, input adjusts X/Z speed, jump
 * and wall jump change speed, and dropping below Y -3 kills the Celeste player. The contact flags
 * are cleared at the end of each update, so they only hold what collision callbacks report between
 * two updates. A wall jump adds wallJumpSpeed along the touched wall's axis and locks input on
 * that axis for 20 updates.
 */
using Microsoft.Xna.Framework;
using Celeste.Mod.Celeste3DEngine;
using Monocle;

namespace Celeste.Mod.IxnoRo.Entities;

public class PlayerMovement(Monocle.Scene scene) : Movement(scene) {
    // Collider Detectors for Player
    public CollisionDetector playerBottom;
    public CollisionDetector playerTop;
    public CollisionDetector LX;
    public CollisionDetector LZ;
    public CollisionDetector RX;
    public CollisionDetector RZ;

    public Player celestePlayerEntity;
    
    public const int MAX_SPEED = 8;
    public float maxSpeed;
    public const float movementSpeed = 5f;
    public const float wallJumpSpeed = 13f;
    public const int forceMoveTotal = 20;
    public int forceMoveXFrames;
    public int forceMoveZFrames;
    
    public float jumpHeight = 6;
    public float wallJumpHeight = 6;

    public override void Update(float deltaTime) {
        base.Update(deltaTime);

        // Max Speed    
        if (Input.MoveY.Value != 0 && Input.MoveX.Value != 0) {
            // 5.6 is roughly 8 divided by the square root of 2, so diagonal input caps each axis
            // lower than single-axis input.
            maxSpeed = 5.6f;
        }
        else {
            maxSpeed = MAX_SPEED;
        }
            
        // Jump
        if (Input.Jump.Pressed && isGrounded) {
            // A ground jump takes priority when the player is both grounded and touching a wall.
            Jump();
            isGrounded = false;
        }
        // Wall Jump
        else if (Input.Jump.Pressed && isTouchingWall != 0) {
            WallJump();
            isTouchingWall = 0;
        }
            
        // Movement
        if (Input.MoveX.Value != 0 && forceMoveXFrames <= 0) {
            // Input is subtracted, so positive MoveX lowers speed.X, and the result is clamped to
            // ±maxSpeed. E.g. from rest with MoveX 1, the first update gives -5. On the next,
            // friction makes it -4.7 and input -9.7, which is clamped to -8. The clamp only runs
            // while input is held and the axis is unlocked.
            speed.X -= movementSpeed * Input.MoveX.Value;
            if (speed.X > maxSpeed) {
                speed.X = maxSpeed;
            }
            if (speed.X < -maxSpeed) {
                speed.X = -maxSpeed;
            }
        }
        if (Input.MoveY.Value != 0 && forceMoveZFrames <= 0) {
            speed.Z -= movementSpeed * Input.MoveY.Value;
            if (speed.Z > maxSpeed) {
                speed.Z = maxSpeed;
            }
            if (speed.Z < -maxSpeed) {
                speed.Z = -maxSpeed;
            }
        }
            
        // Player Fell Under Map
        if (gameObject.transform.Position.Y < -3) {
            // The Player is looked up through the scene Tracker; the null-conditional call skips
            // the kill when none is tracked.
            Player celestePlayer = scene.Tracker.GetEntity<Player>();
            celestePlayer?.Die(new Vector2(0,0), false, true);
        }
        
        // Update forceMove
        if (forceMoveXFrames > 0) {
            // Lock counters count down once per update; input on that axis resumes when they reach
            // 0.
            forceMoveXFrames--;
        }
        if (forceMoveZFrames > 0) {
            forceMoveZFrames--;
        }
        
        // Reset isColliding, isGrounded and isTouchingWall
        isColliding = false;
        isGrounded = false;
        isTouchingWall = 0;
    }
    
    public void Jump() {
        speed.Y += jumpHeight;
    }

    public void WallJump() {
        // Unlike Jump, which adds to Y speed, this sets it outright, so a falling player still
        // gets the full upward speed.
        speed.Y = jumpHeight;

        // isTouchingWall 0 matches no case, so only Y speed changes and no axis is locked.
        switch (isTouchingWall) {
            case 1: {
                speed.X -= wallJumpSpeed;
                forceMoveXFrames = forceMoveTotal;
                break;
            }
            case 2: {
                speed.X += wallJumpSpeed;
                forceMoveXFrames = forceMoveTotal;
                break;
            }
            case 3: {
                speed.Z -= wallJumpSpeed;
                forceMoveZFrames = forceMoveTotal;
                break;
            }
            case 4: {
                speed.Z += wallJumpSpeed;
                forceMoveZFrames = forceMoveTotal;
                break;
            }
        }
    }
}
