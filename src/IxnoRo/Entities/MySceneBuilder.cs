/*
 * Map entity that builds and loads a 3D scene when the engine signals it has loaded. The scene
 * holds a camera tracking the player, and a player object with movement and 27 collision
 * detectors. It also holds two floors, two walls, a golden berry, an end flag and 100 spikes.
 * Geometry colliders route contacts into floorCollision and wallCollision, which set the flags
 * Movement reads on its next update. Trigger colliders pick up the berry, complete the level or
 * kill the Celeste player. The handler is attached in the constructor and detached on removal or
 * scene end.
 */
using Celeste.Mod.Celeste3DEngine;
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod.IxnoRo.Entities;

[CustomEntity("IxnoRo/MySceneBuilder")]
public class MySceneBuilder : Entity {
    public MySceneBuilder(EntityData data, Vector2 offset) : base(data.Position + offset) {
        Collider = new Hitbox(16.0f, 16.0f, -8f, -8f);
        // A static event holds a reference to this handler, so it must be removed again in Removed
        // and SceneEnd.
        EngineEntity.OnEngineLoad += OnEngineLoad;
    }
    
    private void OnEngineLoad(EngineEntity engine, Scene scene) {
        Logger.Info("SceneBuilder", "EngineEntity loaded !");
        
        Scene3D myScene = new Scene3D();

        // Camera
        Camera3D camera = new Camera3D();
        // Same offset as CameraMovement.distance, so the starting view matches where tracking will
        // later place the camera.
        camera.transform.SetPosition(new Vector3(0,6,-9));
        camera.transform.LookAt(Vector3.Zero);
        // Built with a null scene and no target; its trackedObject is assigned once the player and
        // map exist.
        CameraMovement cameraMovement = new CameraMovement(null);
        camera.AddComponent<CameraMovement>(cameraMovement);

        myScene.AddGameObject(camera);
        myScene.SetMainCamera(camera);

        // Player
        GameObject player = new GameObject(new Vector3(3, 5, -1), new Vector3(0, 200, 0),
            Vector3.One * 0.5f, "Player");
        
        MeshRenderer playerMeshRenderer = new MeshRenderer("64eline");
        player.AddComponent<MeshRenderer>(playerMeshRenderer);
        myScene.AddGameObject(player);

        // Collider
        PlayerMovement playerMovement = new PlayerMovement(scene);
        player.AddComponent<PlayerMovement>(playerMovement);
        // The 27 detectors form a 3x3x3 grid. Integer division runs before the float subtraction,
        // so i/9 gives X -0.5, 0.5 or 1.5, i%9/3 gives Y 0 to 2, and i%3-2 gives Z -2 to 0. E.g. i
        // = 14 gives X 0.5, Y 1, Z 0.
        for (int i = 0; i < 27; i++) {
            player.AddComponent<CollisionDetector>(new CollisionDetector(5,
                new Vector3(i/9-0.5f, i%9/3, i%3-2)
                ));
        }

        // Create the Map
        CreateMap(myScene, scene, player);
        
        // Until this line the camera's trackedObject is null, which its Update skips.
        cameraMovement.trackedObject = player;
        
        // Nice graphics
        myScene.GetRenderer().SetHDMode(true);
        
        // The scene is handed to the engine only after every object and component has been
        // attached.
        EngineEntity.LoadScene(myScene);
    }

    public void CreateMap(Scene3D myScene, Scene scene, GameObject player) {
        
        // First floor
        myScene.AddGameObject(createFloor(0, 0, 0, 1));
        // Second floor
        myScene.AddGameObject(createFloor(0, 0, 35, 1));
        // Wall in middle
        myScene.AddGameObject(createRectangle(-8, 6, 4, 4, 20, 4));
        // Wall at the end
        myScene.AddGameObject(createRectangle(10, 4, 15, 4, 6, 25));
        // Created Golden
        myScene.AddGameObject(createGolden(-8, 17.5f, 4, player));
        // End Map
        myScene.AddGameObject(createEndFlag(0, 0, 35, scene));
        // Spikes
        for (int i = 0; i < 100; i++) {
            // Spikes fill a grid 4 wide at Y 7. i%4 gives X 11.5, 10.5, 9.5 or 8.5, and i/4 steps
            // Z from 3 to 27.
            myScene.AddGameObject(createSpike(11.5f-(i%4), 7f, 3+i/4, scene));
        }

    }

    public GameObject createFloor(float X, float Y, float Z, float size) {
        GameObject floor = GameObject.DefaultPlane;

        floor.transform.SetPosition(new Vector3(X, Y, Z));
        // The plane is stretched to 10 * size on X and Z and flattened to 0.5 on Y.
        floor.transform.SetScale(new Vector3(10 * size, 0.5f, 10 * size));

        // One collider offset half a unit down; every contact with it is treated as floor.
        BoxCollider3D floorCollider = new BoxCollider3D(Vector3.One, new Vector3(0,-0.5f,0));
        floor.AddComponent<BoxCollider3D>(floorCollider);
        floorCollider.onCollision += (detector) => floorCollision(detector);

        return floor;
    }

    public GameObject createCube(float X, float Y, float Z, float size) {
        // A cube is a rectangle with the same size on all three axes.
        return createRectangle(X, Y, Z, size, size, size);
    }
    
    public GameObject createRectangle(float X, float Y, float Z, float sizeX, float sizeY, float sizeZ) {
        GameObject wall = GameObject.DefaultCube;
        wall.transform.SetPosition(new Vector3(X, Y, Z));
        wall.transform.SetScale(new Vector3(sizeX, sizeY, sizeZ));
        
        wall.transform.Rotate(new Vector3(0, 0, 0));

        // One collider per side
        BoxCollider3D myBoxCollider3D =
            new BoxCollider3D(new Vector3(0.1f, 1, 1), new Vector3(-0.5f, -0, 0));
        BoxCollider3D myBoxCollider3D2 =
            new BoxCollider3D(new Vector3(0.1f, 1, 1), new Vector3(0.5f, -0, 0));
        BoxCollider3D myBoxCollider3D3 =
            new BoxCollider3D(new Vector3(1, 1, 0.1f), new Vector3(0, -0, -0.5f));
        BoxCollider3D myBoxCollider3D4 =
            new BoxCollider3D(new Vector3(1, 1, 0.1f), new Vector3(0, -0, 0.5f));
        BoxCollider3D myBoxCollider3D5 =
            new BoxCollider3D(new Vector3(1, 0.1f, 1), new Vector3(0, 0.5f, 0));
        BoxCollider3D myBoxCollider3D6 =
            new BoxCollider3D(new Vector3(1, 0.1f, 1), new Vector3(0, -0.5f, 0));
        
        // Six slabs, each 0.1 thick, sit on the faces at ±0.5. The -X slab reports wall 1, +X 2,
        // -Z 3 and +Z 4, matching the isTouchingWall legend in Movement. Both the top and bottom
        // slabs act as floor.
        wall.AddComponent<BoxCollider3D>(myBoxCollider3D);
        wall.AddComponent<BoxCollider3D>(myBoxCollider3D2);
        wall.AddComponent<BoxCollider3D>(myBoxCollider3D3);
        wall.AddComponent<BoxCollider3D>(myBoxCollider3D4);
        wall.AddComponent<BoxCollider3D>(myBoxCollider3D5);
        wall.AddComponent<BoxCollider3D>(myBoxCollider3D6);
        
        // Collision detection 
        myBoxCollider3D.onCollision += (detector) => wallCollision(detector, 1);
        myBoxCollider3D2.onCollision += (detector) => wallCollision(detector, 2);
        myBoxCollider3D3.onCollision += (detector) => wallCollision(detector, 3);
        myBoxCollider3D4.onCollision += (detector) => wallCollision(detector, 4);
        myBoxCollider3D5.onCollision += (detector) => floorCollision(detector);
        myBoxCollider3D6.onCollision += (detector) => floorCollision(detector);

        return wall;
    }

    public GameObject createGolden(float X, float Y, float Z, GameObject player) {
        GameObject golden = new GameObject(new Vector3(X, Y, Z), 
            new Vector3(0, 200, 0), Vector3.One * 4.5f, "Golden");
        
        // A trigger collider, so it raises onTriggerEnter rather than onCollision and does not
        // block movement.
        BoxCollider3D goldenHitbox = new BoxCollider3D(Vector3.One, Vector3.Zero, 0, isTrigger: true);

        MeshRenderer goldenMeshRenderer = new MeshRenderer("strawberry_modified");

        // The berry tracks the player but stays still until berryPickup sets pickedUp.
        GoldenMovement goldenMovement = new GoldenMovement(player, null);

        golden.AddComponent<MeshRenderer>(goldenMeshRenderer);
        golden.AddComponent<BoxCollider3D>(goldenHitbox);
        golden.AddComponent<GoldenMovement>(goldenMovement);

        // The berry is found through its own captured hitbox, not through the detector that
        // touched it, so any detector entering the trigger counts.
        goldenHitbox.onTriggerEnter += (detector) => berryPickup(detector, goldenHitbox);

        return golden;
    }

    public GameObject createEndFlag(float X, float Y, float Z, Scene scene) {
        GameObject endFlag = new GameObject(new Vector3(X, Y, Z),
            new Vector3(0, 200, 0), Vector3.One * 0.05f, "End Flag");
        
        // A trigger of size 20 on an object scaled to 0.05.
        BoxCollider3D endFlagHitbox = new BoxCollider3D(Vector3.One * 20, Vector3.Zero, 0, isTrigger: true);

        MeshRenderer endFlagMeshRenderer = new MeshRenderer("flag_on");
        
        endFlag.AddComponent<MeshRenderer>(endFlagMeshRenderer);
        endFlag.AddComponent<BoxCollider3D>(endFlagHitbox);

        // Any detector entering this trigger completes the area through endMap.
        endFlagHitbox.onTriggerEnter += (detector) => endMap(detector, scene);

        return endFlag;
    }

    public GameObject createSpike(float X, float Y, float Z, Scene scene) {
        GameObject spikes = new GameObject(new Vector3(X, Y, Z),
            new Vector3(-90, 90, 100), new Vector3(0.5f, 0.5f, 0.5f), "Spikes");
        
        // Spike trigger of size (2, 2, 1), offset one unit along local Z.
        BoxCollider3D spikeHitbox = new BoxCollider3D(new Vector3(2, 2, 1), new Vector3(0,0,1), 0, isTrigger: true);
        
        MeshRenderer spikeMeshRenderer = new MeshRenderer("spike");
        
        spikes.AddComponent<BoxCollider3D>(spikeHitbox);
        spikes.AddComponent<MeshRenderer>(spikeMeshRenderer);

        // Any detector entering a spike trigger kills the Celeste player through killPlayer.
        spikeHitbox.onTriggerEnter += (detector) => killPlayer(detector, scene);
        
        return spikes;
    }

    #region Exectutable Functions
    
    /// <summary>
    /// Only contacts while not rising (Y speed ≤ 0) ground the object. Falls faster than 1 bounce
    /// back at a quarter speed, e.g. -8 becomes 2, and slower ones stop. Any contact sets
    /// isColliding, which doubles friction.
    /// </summary>
    public void floorCollision(CollisionDetector detector) {
        Movement movement = detector.gameObject.GetComponent<Movement>();
        if (movement != null) {
            if (movement.speed.Y <= 0f) {
                if (movement.speed.Y < -1.0f) {
                    movement.speed.Y *= -0.25f;
                }
                else {
                    movement.speed.Y = 0f;
                }
                movement.isGrounded = true;
            }
            movement.isColliding = true;
        }
    }
    
    /// <summary>
    /// A wall only registers while the object is not rising. So after a wall jump sets Y speed to
    /// 6, the wall flag is not set again until the player starts falling.
    /// </summary>
    public void wallCollision(CollisionDetector detector, int direction) {
        Movement movement = detector.gameObject.GetComponent<Movement>();
        if (movement != null) {
            if (movement.speed.Y <= 0f) {
                movement.isTouchingWall = direction;
            }
            movement.isColliding = true;
        }
    }
    
    /// <summary>
    /// Only sets the flag; GoldenMovement does the following on its own updates.
    /// </summary>
    public void berryPickup(CollisionDetector detector, BoxCollider3D goldenHitbox) {
        GoldenMovement golden = goldenHitbox.gameObject.GetComponent<GoldenMovement>();
        
        if (golden != null)
            golden.pickedUp = true;
        
    }

    /// <summary>
    /// Completes the area on the scene that was passed to OnEngineLoad, cast to Level.
    /// </summary>
    public void endMap(CollisionDetector detector, Scene scene) {
        Logger.Info("Selnevel", "Ending map");
        (scene as Level).CompleteArea();
    }

    /// <summary>
    /// Same kill as the fall check in PlayerMovement: the Tracker lookup, with no kill when no
    /// Player is found.
    /// </summary>
    public void killPlayer(CollisionDetector detector, Scene scene) {
        Player celestePlayer = scene.Tracker.GetEntity<Player>();
        celestePlayer?.Die(new Vector2(0,0), false, true);
    }
    
    #endregion
    
    /// <summary>
    /// Both Removed and SceneEnd unsubscribe; removing a handler that is already gone from a C#
    /// event does nothing.
    /// </summary>
    public override void Removed(Scene s) {
        base.Removed(s);
        EngineEntity.OnEngineLoad -= OnEngineLoad;
    }

    public override void SceneEnd(Scene s) {
        base.SceneEnd(s);
        EngineEntity.OnEngineLoad -= OnEngineLoad;
    }
}
