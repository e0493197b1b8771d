/*
 * Runs xUnit tests of the IxnoRo mod against the stubbed host and 3D engine. Each test gets a
 * fresh instance that the constructor sets up and Dispose tears down. The constructor registers
 * the module, clears the static input and adds the Celeste player. It then loads MySceneBuilder
 * and the engine entity and reads back the engine's current scene and its single Player object.
 * Frames plays the part of a player: it sets the input axes, presses jump on the first frame only,
 * and calls level.Update once per frame, so each frame advances the 3D scene by 1/60 of a second.
 */
using Celeste;
using Celeste.Mod;
using Celeste.Mod.Celeste3DEngine;
using Celeste.Mod.IxnoRo;
using Celeste.Mod.IxnoRo.Entities;
using Microsoft.Xna.Framework;
using Monocle;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxnoRo.Tests;

// Each test joins the mod as the example does: Everest registers it, a Level holds a Player, MySceneBuilder and the engine.
public class IxnoRoTests : IDisposable {
    private readonly IxnoRoModule module = new();
    private readonly Level level = new();
    private readonly Player celestePlayer = new(Vector2.Zero);
    private readonly Scene3D scene;
    private readonly GameObject player;
    private readonly PlayerMovement movement;

    public IxnoRoTests() {
        Everest.Register(module);
        // Input is static, so any values left by a previous test are cleared before the level is
        // built.
        Input.MoveX.Value = 0;
        Input.MoveY.Value = 0;
        Input.Jump.Pressed = false;
        level.Add(celestePlayer);
        Level.LoadCustomEntity(new EntityData { Name = "IxnoRo/MySceneBuilder" }, level);
        Level.LoadCustomEntity(new EntityData { Name = "Celeste3DEngine/EngineEntity" }, level);
        scene = EngineEntity.GetCurrentScene();
        // Single throws unless exactly one scene object is named Player.
        player = Named("Player").Single();
        movement = player.GetComponent<PlayerMovement>();
    }

    public void Dispose() {
        level.End();
        module.Unload();
    }

    private IEnumerable<GameObject> Named(string name) => scene.gameObjects.Where(o => o.name == name);

    /// <summary>
    /// The axes are held for every frame, but jump only on the first, so Frames(20, jump: true) is
    /// one press followed by 19 frames in flight.
    /// </summary>
    private void Frames(int count, int moveX = 0, int moveY = 0, bool jump = false) {
        Input.MoveX.Value = moveX;
        Input.MoveY.Value = moveY;
        for (int frame = 0; frame < count; frame++) {
            Input.Jump.Pressed = jump && frame == 0;
            level.Update();
        }
    }

    [Fact]
    public void ModuleLoadsWithItsOwnTypes() {
        Assert.Same(module, IxnoRoModule.Instance);
        Assert.IsType<IxnoRoModuleSettings>(IxnoRoModule.Settings);
        Assert.IsType<IxnoRoModuleSession>(IxnoRoModule.Session);
        Assert.IsType<IxnoRoModuleSaveData>(IxnoRoModule.SaveData);
    }

    [Fact]
    public void LevelIsBuiltWhenTheEngineLoads() {
        Assert.NotNull(scene.mainCamera.GetComponent<CameraMovement>());
        Assert.Equal(2, Named("Plane").Count());
        Assert.Equal(2, Named("Cube").Count());
        Assert.Single(Named("Golden"));
        Assert.Single(Named("End Flag"));
        Assert.Equal(100, Named("Spikes").Count());
        Assert.True(scene.GetRenderer().hdMode);
    }

    [Fact]
    public void PlayerLandsOnTheFloorAndRunsAlongMinusX() {
        // 120 frames are two seconds of scene time at 1/60 of a second per frame.
        Frames(120);
        Assert.True(movement.isGrounded);
        Assert.InRange(player.transform.Position.Y, -0.05f, 0.01f);
        Frames(30);
        Assert.InRange(player.transform.Position.Y, -0.05f, 0.01f);

        float x = player.transform.Position.X;
        Frames(20, moveX: 1);
        // A MoveX of 1 gives an X speed of -8, which is why the player's X must drop.
        Assert.Equal(-8f, movement.speed.X);
        Assert.True(player.transform.Position.X < x - 1);
        Frames(1, moveX: 1, moveY: -1);
        // With MoveY held as well, the X speed is -5.6, which is 0.7 of -8.
        Assert.Equal(-5.6f, movement.speed.X);
    }

    [Fact]
    public void JumpLiftsThePlayerOffTheFloor() {
        Frames(120);
        Frames(20, jump: true);
        Assert.False(movement.isGrounded);
        Assert.True(player.transform.Position.Y > 1);
    }

    // The grounded and wall flags last only while touching: once off the floor or a wall, a jump does nothing.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NoJumpInTheAirAfterLeavingTheFloorOrAWall(bool wall) {
        if (wall) {
            // The player starts 0.7 left of the middle wall's x = -10 face, inside its z span, and
            // moves +X into it.
            player.transform.SetPosition(new Vector3(-10.7f, 8, 4.5f));
            movement.speed.X = 8;
            Frames(1);
        }
        else {
            Frames(120);
        }
        Assert.True(wall ? movement.isTouchingWall == 1 : movement.isGrounded);
        // This spot is far from every wall and floor: one frame clears the touch flags, so the
        // jump press that follows leaves the Y speed falling.
        player.transform.SetPosition(new Vector3(20, 5, 20));
        Frames(1);
        Frames(1, jump: true);
        Assert.True(movement.speed.Y < 0);
    }

    // The middle wall spans x -10..-6 and z 2..6; each side is reached in the air, moving toward it.
    [Theory]
    [InlineData(1, -11.2f, 4.5f, 1, 0)]
    [InlineData(2, -5.2f, 4.5f, -1, 0)]
    [InlineData(3, -8f, 1.5f, 0, 1)]
    [InlineData(4, -8f, 7.5f, 0, -1)]
    public void WallJumpPushesAwayAndIgnoresInputOnThatAxisFor20Frames(int side, float x, float z, int towardX, int towardZ) {
        Vector3 toward = new(towardX, 0, towardZ);
        player.transform.SetPosition(new Vector3(x, 8, z));
        movement.speed = toward * 8;
        // Runs at most 30 frames, stopping as soon as any wall side is touched.
        for (int frame = 0; frame < 30 && movement.isTouchingWall == 0; frame++) {
            Frames(1);
        }
        Assert.Equal(side, movement.isTouchingWall);

        Vector3 atWall = player.transform.Position;
        // The input is held against toward on both axes for all 30 frames. The first check is that
        // the jump still carried the player more than 0.5 back from the wall; the second is that
        // the speed points toward the wall once the 20 frames are over.
        Frames(20, moveX: -towardX, moveY: -towardZ, jump: true);
        Assert.True(Vector3.Dot(player.transform.Position - atWall, toward) < -0.5f);
        Frames(10, moveX: -towardX, moveY: -towardZ);
        Assert.True(Vector3.Dot(movement.speed, toward) > 0);
    }

    [Fact]
    public void CameraKeepsItsDistanceFromThePlayersLastPosition() {
        Frames(10);
        Vector3 offset = new(0, 6, -9);
        // The camera sits at (0, 6, -9) from where the player was when the last frame began, not
        // from where the player is now.
        Assert.Equal(player.GetPositionLastFrame() + offset, scene.mainCamera.transform.Position);
    }

    [Fact]
    public void GoldenBerryIsPickedUpAndFollowsThePlayer() {
        GameObject golden = Named("Golden").Single();
        GoldenMovement goldenMovement = golden.GetComponent<GoldenMovement>();
        Frames(1);
        Assert.False(goldenMovement.pickedUp);
        Assert.Equal(new Vector3(-8, 17.5f, 4), golden.transform.Position);

        // Half a unit from the berry along Z, so the next frame picks it up.
        player.transform.SetPosition(new Vector3(-8, 17.5f, 4.5f));
        Frames(1);
        Assert.True(goldenMovement.pickedUp);
        float distance = Vector3.Distance(golden.transform.Position, player.transform.Position);
        Frames(1);
        Assert.True(Vector3.Distance(golden.transform.Position, player.transform.Position) < distance);
    }

    [Theory]
    [InlineData(9.5f, 7, 10.5f)] // on the spikes
    [InlineData(20, 0, 20)] // off the map, falling below y = -3
    public void SpikesAndFallingKillTheCelestePlayer(float x, float y, float z) {
        player.transform.SetPosition(new Vector3(x, y, z));
        Frames(1);
        // On the spikes the player dies in the first frame. The falling case dies only after
        // enough frames to drop below -3, so after 61 frames both are dead.
        Assert.Equal(y == 7, celestePlayer.Dead);
        Frames(60);
        Assert.True(celestePlayer.Dead);
    }

    [Fact]
    public void EndFlagCompletesTheLevel() {
        player.transform.SetPosition(new Vector3(0, 0, 35.5f));
        Frames(1);
        Assert.True(level.Completed);
    }

    [Fact]
    public void SampleEntitiesLoadFromMapData() {
        // The constructor does not set GFX.SpriteBank, so it is loaded here before SampleEntity is
        // built.
        GFX.SpriteBank = new SpriteBank(Path.Combine(AppContext.BaseDirectory, "Graphics", "Sprites.xml"));
        Vector2 position = new(24, 40);
        Entity entity = Level.LoadCustomEntity(new EntityData { Name = "IxnoRo/SampleEntity", Position = position }, level);
        Assert.Single(entity.Components.OfType<Sprite>());
        Assert.Equal((16f, 16f), (entity.Collider.Width, entity.Collider.Height));
        foreach (string name in new[] { "IxnoRo/SampleSolid", "IxnoRo/SampleTrigger" }) {
            // The collider size comes from the map data's Width and Height, here 32 by 8.
            Collider collider = Level.LoadCustomEntity(new EntityData { Name = name, Width = 32, Height = 8 }, level).Collider;
            Assert.Equal((32f, 8f), (collider.Width, collider.Height));
        }
        Assert.Equal(position, Level.LoadCustomEntity(new EntityData { Name = "IxnoRo/SampleActor", Position = position }, level).Position);
    }

    [Fact]
    public void SceneBuilderStopsBuildingAfterItsLevelEnds() {
        // After End, loading an engine entity into a new level must leave the current scene as the
        // same object.
        level.End();
        Level next = new();
        Level.LoadCustomEntity(new EntityData { Name = "Celeste3DEngine/EngineEntity" }, next);
        Assert.Same(scene, EngineEntity.GetCurrentScene());
    }

    // Friction slows by 0.3 a frame beyond ±1, twice that while colliding, and stops within ±1.
    [Fact]
    public void Friction() {
        movement.speed = new Vector3(5, 0, -5);
        // One frame takes 0.3 off each axis: 5 becomes 4.7 and -5 becomes -4.7.
        Frames(1);
        Assert.Equal(4.7f, movement.speed.X, 4);
        Assert.Equal(-4.7f, movement.speed.Z, 4);
        Frames(120);
        movement.speed.X = 5;
        // After landing the loss doubles, so 5 becomes 4.4 in one frame.
        Frames(1);
        Assert.Equal(4.4f, movement.speed.X, 4);
        movement.speed.X = 0.9f;
        // 0.9 lies within ±1, so the speed stops at 0.
        Frames(1);
        Assert.Equal(0, movement.speed.X);
    }

    // Gravity adds 0.2 a frame and stops adding at -10, or below -5 against a wall.
    [Fact]
    public void FallSpeedCap() {
        player.transform.SetPosition(new Vector3(20, 100, 20));
        // High in open air, one frame of gravity gives -0.2.
        Frames(1);
        Assert.Equal(-0.2f, movement.speed.Y, 4);
        // 61 frames of 0.2 would reach -12.2. Adding stops once -10 is passed, leaving a value
        // between -10.2 and -10 that the next frame keeps.
        Frames(60);
        float fallSpeed = movement.speed.Y;
        Assert.InRange(fallSpeed, -10.2f, -10f);
        Frames(1);
        Assert.Equal(fallSpeed, movement.speed.Y);

        player.transform.SetPosition(new Vector3(-10.7f, 8, 4.5f));
        // The player is pressed into the left wall with a Y speed of -8, already below -5, so
        // gravity adds nothing while it touches the wall.
        movement.speed = new Vector3(8, -8, 0);
        Frames(1);
        fallSpeed = movement.speed.Y;
        Frames(1);
        Assert.Equal(1, movement.isTouchingWall);
        Assert.Equal(fallSpeed, movement.speed.Y);
    }

    // Landing faster than -1 bounces back at a quarter; slower stops.
    [Theory]
    [InlineData(-8f, 2.05f)]
    [InlineData(-0.5f, 0f)]
    public void Landing(float fallSpeed, float speedAfter) {
        // Just above the floor, gravity first turns -8 into -8.2, and a quarter bounced back gives
        // 2.05. In the other case -0.5 becomes -0.7, slower than -1, so it stops.
        player.transform.SetPosition(new Vector3(3, 0.005f, -1));
        movement.speed.Y = fallSpeed;
        Frames(1);
        Assert.Equal(speedAfter, movement.speed.Y, 4);
        Assert.True(movement.isGrounded);
    }
}
