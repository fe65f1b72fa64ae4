// The host's scenes, built in code with every object and reference that the scripts expect, as the
// Unity editor's scenes and prefabs hold them. Art and sound are blank placeholders.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scenes in code and registers two builders with the engine, "game" and "settings".
/// Helpers make named objects, boxes whose collider stands on their position, text labels, and
/// clips that carry only a name. Cop and Explosion return templates that Engine.Prefab has taken
/// out of the scene, so only copies made from them get messages; Game does the same with one Tile.
/// Game makes the sound and other managers, the player car and its camera rig, the pools and
/// spawners, and the canvas menus. It then makes a GameManager holding references to all of them,
/// and last three tools left inactive. The engine runs a builder with Awake and OnEnable held back
/// and wakes the new active objects once it returns.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.scenes["game"] = Game;
        Engine.scenes["settings"] = () => Obj("FirstBootSettings").AddComponent<FirstBootSettings>();
    }

    static GameObject Obj(string name, Transform parent = null, Vector3 position = default(Vector3))
    {
        GameObject go = new GameObject(name);
        // The parent is set before the local position, so position is an offset from the parent,
        // or a world position for a root object.
        go.transform.parent = parent;
        go.transform.localPosition = position;
        return go;
    }

    // a solid box standing on its position, with a renderer
    static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size, bool rigidbody)
    {
        GameObject go = Obj(name, parent, position);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        // Raising the center by half the height puts the box's bottom on the position. The Ground
        // at y -1 with height 1 spans -1 to 0, so its top is at 0, where the player box built at
        // the origin rests.
        box.center = new Vector3(0, size.y / 2, 0);
        go.AddComponent<MeshRenderer>();
        if (rigidbody) go.AddComponent<Rigidbody>();
        return go;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Obj(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    // the car body, and the rear wheels that lay skid marks
    static Transform CarParts(GameObject car, CarCtrl carCtrl, CopAI copAI)
    {
        Transform body = Obj("CarBody", car.transform).transform;
        body.gameObject.AddComponent<MeshRenderer>();
        // side takes -1 and then 1, giving two rear wheels at x -1 and 1, each 1.3 behind the
        // car's center. Each wheel gets whichever of carCtrl and copAI is passed: the player
        // passes its CarCtrl and null, a cop passes null and its CopAI.
        for (int side = -1; side <= 1; side += 2)
        {
            SkidmarkerCS wheel = Obj("RearWheel", car.transform, new Vector3(side, 0, -1.3f)).AddComponent<SkidmarkerCS>();
            wheel.carCtrl = carCtrl;
            wheel.copAI = copAI;
        }
        return body;
    }

    static GameObject Cop(string name, Vector3 size)
    {
        GameObject cop = Box(name, null, Vector3.zero, size, true);
        // This second box is a trigger three times the size, for example 6 by 3 by 12 for a 2 by 1
        // by 4 cop. The engine's physics step skips triggers when moving bodies, so this box only
        // raises trigger messages.
        BoxCollider near = cop.AddComponent<BoxCollider>();
        near.isTrigger = true;
        near.size = size * 3;
        CopAI ai = cop.AddComponent<CopAI>();
        ai.carBody = CarParts(cop, null, ai);
        ai.brakeLights = new Renderer[] {
            Obj("BrakeLightL", ai.carBody, new Vector3(-0.7f, 0.5f, -2)).AddComponent<MeshRenderer>(),
            Obj("BrakeLightR", ai.carBody, new Vector3(0.7f, 0.5f, -2)).AddComponent<MeshRenderer>() };
        CopLights lights = cop.AddComponent<CopLights>();
        lights.blue = Obj("Blue", ai.carBody, new Vector3(-0.4f, 1.2f, 0));
        lights.blue.AddComponent<MeshRenderer>();
        lights.red = Obj("Red", ai.carBody, new Vector3(0.4f, 1.2f, 0));
        lights.red.AddComponent<MeshRenderer>();
        cop.AddComponent<DestroyFallen>();
        return Engine.Prefab(cop);
    }

    // a city tile: its ground, and props that a car knocks away
    static GameObject Tile()
    {
        GameObject tile = Obj("Tile");
        StagePopulate populate = tile.AddComponent<StagePopulate>();
        populate.gridSize = 200;
        Box("Ground", tile.transform, new Vector3(0, -1, 0), new Vector3(200, 1, 200), false);
        // Four fixed prop spots, kept in this order in allChildren. Index 3 is the spot at (60, 0,
        // 10), which carries the blinking light, and altObjects takes indices 2 and 3.
        Vector3[] spots = { new Vector3(0, 0, 30), new Vector3(25, 0, -40), new Vector3(-35, 0, 55), new Vector3(60, 0, 10) };
        populate.allChildren = new GameObject[spots.Length];
        for (int i = 0; i < spots.Length; i++)
        {
            GameObject prop = Box("Prop", tile.transform, spots[i], Vector3.one, true);
            // A kinematic prop is not moved by the physics step. A car's non-kinematic body that
            // overlaps it still makes both sides get OnCollisionEnter.
            prop.GetComponent<Rigidbody>().isKinematic = true;
            prop.AddComponent<RemoveAnim>();
            populate.allChildren[i] = prop;
        }
        Blinky blinky = Obj("Light", populate.allChildren[3].transform, new Vector3(0, 1.2f, 0)).AddComponent<Blinky>();
        blinky.visibleMesh = blinky.gameObject.AddComponent<MeshRenderer>();
        populate.altObjects = new GameObject[] { populate.allChildren[2], populate.allChildren[3] };
        return tile;
    }

    static GameObject Explosion()
    {
        GameObject explosion = Obj("Explosion");
        // Six pieces turned 60 degrees apart (0 to 300), each with its own rigidbody that AddForce
        // is pointed at. Each is marked with destroy set and a 0.5 second delay, which is what
        // Host.Show counts as debris.
        for (int i = 0; i < 6; i++)
        {
            GameObject piece = Box("Debris", explosion.transform, new Vector3(0, 1, 0), Vector3.one * 0.5f, true);
            piece.transform.localRotation = Quaternion.Euler(0, i * 60, 0);
            AddForce force = piece.AddComponent<AddForce>();
            force.myTransform = piece.transform;
            force.rb = piece.GetComponent<Rigidbody>();
            RemoveAnim remove = piece.AddComponent<RemoveAnim>();
            remove.destroy = true;
            remove.delayUntilActive = 0.5f;
            piece.AddComponent<DestroyFallen>();
        }
        return Engine.Prefab(explosion);
    }

    static void Game()
    {
        SoundManager sound = Obj("SoundManager").AddComponent<SoundManager>();
        // Three AudioSources share the one object, for music, ambience and effects. Only the
        // ambient one gets a clip here; the music tracks are a separate array of three.
        sound.musicSource = sound.gameObject.AddComponent<AudioSource>();
        sound.ambientSource = sound.gameObject.AddComponent<AudioSource>();
        sound.sfxSource = sound.gameObject.AddComponent<AudioSource>();
        sound.ambientSource.clip = Clip("cityAmbience");
        sound.menuClick = Clip("menuClick");
        sound.explosion = Clip("explosion");
        sound.musicTrack = new AudioClip[] { Clip("track1"), Clip("track2"), Clip("track3") };
        Obj("GeneralManager").AddComponent<GeneralManager>();
        Obj("MainosManager").AddComponent<MainosManager>();
        Obj("GPManager").AddComponent<GPManager>();

        GameObject player = Box("Player", null, Vector3.zero, new Vector3(2, 1, 4), true);
        player.tag = "Player";
        CarCtrl car = player.AddComponent<CarCtrl>();
        car.carBody = CarParts(player, car, null);

        Follower follower = Obj("CameraRig").AddComponent<Follower>();
        follower.target = player.transform;
        follower.smooth = true;
        // The camera is a child of the rig that follows the player. It is offset up and diagonally
        // back and turned 45 degrees down and -45 around, so it faces back toward the rig from
        // above.
        Camera cam = Obj("MainCamera", follower.transform, new Vector3(60.8f, 81.5f, -60.8f)).AddComponent<Camera>();
        cam.transform.localRotation = Quaternion.Euler(45, -45, 0);
        follower.myCamera = cam;

        StagePooler stages = Obj("StagePooler").AddComponent<StagePooler>();
        // Tile is built twice: the first becomes the pool's template for 20 copies, and the second
        // stays in the scene at the origin, under the player.
        stages.pooledObject = Engine.Prefab(Tile());
        stages.pooledAmount = 20;
        Tile();
        Obj("SkidPooler").AddComponent<SkidPooler>().skidMat = new Material { name = "skidmark" };
        SpawnerCS spawner = Obj("Spawner").AddComponent<SpawnerCS>();
        spawner.enemyType = new GameObject[] { Cop("Cop", new Vector3(2, 1, 4)) };
        spawner.player = player.transform;
        SpawnSwat swat = Obj("SwatSpawner").AddComponent<SpawnSwat>();
        swat.enemyPrefab = Cop("Swat", new Vector3(2.5f, 1.5f, 5));
        swat.player = player.transform;

        GameObject canvas = Obj("Canvas");
        ButtonVisibility visibility = canvas.AddComponent<ButtonVisibility>();
        GameObject mainMenu = Obj("MainMenu", canvas.transform);
        Label("Title", mainMenu.transform, "PAKO FOREVER");
        Label("StartHint", mainMenu.transform, "SPACE TO START");
        // Both remove-ads labels carry RemoveIfPurchased, and the ButtonVisibility on the canvas
        // is handed the thank-you label.
        Label("RemoveAdsButton", mainMenu.transform, "REMOVE ADS").gameObject.AddComponent<RemoveIfPurchased>();
        GameObject optionsMenu = Obj("OptionsMenu", canvas.transform);
        foreach (bool sfx in new bool[] { true, false })
        {
            // Two toggles: SfxButton with sfx true and MusicButton with it false, each with its
            // own Image as myImage.
            ButtonAlpha toggle = Obj(sfx ? "SfxButton" : "MusicButton", optionsMenu.transform).AddComponent<ButtonAlpha>();
            toggle.sfx = sfx;
            toggle.myImage = toggle.gameObject.AddComponent<Image>();
        }
        GameObject shopMenu = Obj("ShopMenu", canvas.transform);
        Label("BuyRemoveAds", shopMenu.transform, "REMOVE ADS 0.99").gameObject.AddComponent<RemoveIfPurchased>();
        visibility.myButton = Label("AdsRemoved", shopMenu.transform, "ADS REMOVED, THANK YOU").gameObject;
        GameObject gameMenu = Obj("GameMenu", canvas.transform);
        Text msg = Label("Timer", gameMenu.transform, string.Empty);
        Text msgRight = Label("Record", gameMenu.transform, string.Empty);
        GameObject pauseButton = Label("PauseButton", gameMenu.transform, "PAUSE").gameObject;
        Label("SteerHint", gameMenu.transform, "A/D OR TOUCH A SIDE TO STEER").gameObject.AddComponent<FirstBootOnly>();
        GameObject guideMenu = Obj("GuideMenu", canvas.transform);
        Label("Guide", guideMenu.transform, "SPACE OR TWO FINGERS: HANDBRAKE");
        GameObject pauseMenu = Obj("PauseMenu", canvas.transform);
        Label("Paused", pauseMenu.transform, "PAUSED");
        GameObject busted = new GameObject("Busted");
        BustedScale scale = busted.AddComponent<BustedScale>();
        // Busted gets its RectTransform before it is parented to the canvas, and BustedScale holds
        // that RectTransform. The busted screen's background, title, time and rank are built under
        // it below.
        scale.myTransform = busted.AddComponent<RectTransform>();
        busted.transform.parent = canvas.transform;

        GameManager gm = Obj("GameManager").AddComponent<GameManager>();
        gm.player = player.transform;
        gm.mainMenu = mainMenu;
        gm.gameMenu = gameMenu;
        gm.pauseMenu = pauseMenu;
        gm.optionsMenu = optionsMenu;
        gm.shopMenu = shopMenu;
        gm.guideMenu = guideMenu;
        gm.bg = Obj("Background", busted.transform).AddComponent<Image>();
        gm.bustedTitle = Label("BustedTitle", busted.transform, "BUSTED!");
        gm.bustedTime = Label("BustedTime", busted.transform, string.Empty);
        gm.rank = Label("Rank", busted.transform, string.Empty);
        gm.msg = msg;
        gm.msgRight = msgRight;
        gm.explosion = Explosion();
        gm.mainCam = cam;
        gm.pauseButton = pauseButton;
        gm.myPurchase = Obj("Purchaser").AddComponent<Purchaser>();

        // the developer tools, inactive until the host activates them
        Obj("FPSDisplay").AddComponent<FPSDisplay>().gameObject.SetActive(false);
        Obj("VideoCaptureCS").AddComponent<VideoCaptureCS>().gameObject.SetActive(false);
        DebugShop shop = Obj("DebugShop").AddComponent<DebugShop>();
        shop.myPurchase = gm.myPurchase;
        shop.gameObject.SetActive(false);
    }
}
