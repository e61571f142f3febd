/*
 * Assembles a farming level as an inactive tree of real game components, filling the fields that
 * link managers, HUD, camera, vehicles and field to each other before the caller activates Root.
 * Build drives the assembly. It calls BuildHud, Vehicle and Field for the larger parts and Child
 * for every new object. Placeholders.Fill uses reflection to give any still-empty public object
 * field a hidden child object. Since everything is created under an inactive Root, no component's
 * Awake or OnEnable runs until Root is activated, so all references are in place when they do.
 */
using System.Reflection;
using EVP;
using FarmSim;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

/// <summary>
/// Builds one farming level the way a level file holds it: every object made inactive with its fields
/// set, then activated. Prefabs stay under an inactive holder, so they never run themselves.
/// </summary>
public class FarmLevel
{
    /// <summary>
    /// Root is returned inactive, and activating it is left to the caller; Player is the tagged
    /// object that gets the PlayerHandler.
    /// </summary>
    public GameObject Root, Prefabs, Player;
    public GameplayManager Gameplay;
    public HUDMenuEventListner Hud;
    public LevelManager Levels;
    public VehicleManager Vehicles;
    public CropManager Crops;
    public FarmHandler Farm;
    public Camera MainCamera;

    /// <summary>
    /// A field of rows × columns crop blocks, 2 units apart, named "Crop (n)" row after row and back
    /// along the next row, with the vehicle starting before the first block, facing along the row.
    /// </summary>
    public static FarmLevel Build(int rows = 10, int columns = 10)
    {
        var level = new FarmLevel { Root = new GameObject("Level") };
        // Root is deactivated before any component is added, so components added below stay
        // dormant while their fields are still being set.
        level.Root.SetActive(false);
        level.Prefabs = Child(level.Root, "Prefabs");
        level.Prefabs.SetActive(false);

        // The HUD comes first: its Start binds the progress bar that the level's first task uses.
        level.Hud = BuildHud(level.Root);

        var camera = Child(level.Root, "Main Camera");
        camera.tag = "MainCamera";
        level.MainCamera = camera.AddComponent<Camera>();
        camera.AddComponent<vThirdPersonCamera>();
        camera.AddComponent<VehicleCameraController>();
        var follow = camera.AddComponent<CameraController>();
        follow.enabled = false;
        follow.cameraType = FarmSim.CameraType.FollowCar;
        follow.cameraValuesForCar = new CameraValues { camDistanceFromTarget = 8, camHeightAboveTarget = 3, lookAtPointHeightAboveTarget = 1, damping = 5 };

        level.Player = Child(level.Root, "Player");
        level.Player.tag = "Player";
        var characters = Child(level.Root, "CharacterManager").AddComponent<CharacterManager>();
        characters.Player = level.Player;
        characters._PlayerHandler = level.Player.AddComponent<PlayerHandler>();
        // Passing Player as the parent puts the handler's placeholder objects under the player
        // object itself.
        Placeholders.Fill(characters._PlayerHandler, level.Player);

        level.Gameplay = Child(level.Root, "GameplayManager").AddComponent<GameplayManager>();
        level.Gameplay.MainCamera = camera;
        level.Gameplay.hud = level.Hud;
        level.Gameplay.playerCamera = camera.GetComponent<vThirdPersonCamera>();
        level.Gameplay.GameplayAudioSources = new[] { Child(level.Root, "GameplayAudio") };
        Child(level.Root, "GameManager").AddComponent<GameManager>();

        level.Crops = Child(level.Root, "CropManager").AddComponent<CropManager>();
        // WHEAT has the same value as Wheat in FarmableCrop.
        level.Crops.currFarmableCrops = FarmableCrop.WHEAT;
        level.Crops.HUD = level.Hud;
        level.Crops.wheatPrefab = Child(level.Prefabs, "Wheat");
        level.Crops.wheatPrefab.AddComponent<MeshFilter>().mesh = new Mesh
        {
            vertices = new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(0.2f, 0, 1) }
        };

        var skidmarks = Child(level.Root, "Skidmarks").AddComponent<Skidmarks>();
        // One entry per FarmersJob value, so marks[i] lines up with (int)job as UpdateSkidmarkType
        // expects; the cast relies on the enum running 0, 1, 2 and so on, which FarmersJob does,
        // giving eight children named after the jobs.
        skidmarks.marks = new GameObject[System.Enum.GetValues(typeof(FarmersJob)).Length];
        for (int i = 0; i < skidmarks.marks.Length; i++)
            skidmarks.marks[i] = Child(skidmarks.gameObject, ((FarmersJob)i).ToString());

        level.Vehicles = Child(level.Root, "VehicleManager").AddComponent<VehicleManager>();
        // Each job's list holds one vehicle built under the inactive Prefabs holder.
        level.Vehicles.cultivatingVehicles = new[] { Vehicle(level.Prefabs, "Cultivator") };
        level.Vehicles.sowingVehicles = new[] { Vehicle(level.Prefabs, "Seeder") };
        level.Vehicles.sprayingVehicles = new[] { Vehicle(level.Prefabs, "Sprayer") };
        level.Vehicles.harvestingVehicles = new[] { Vehicle(level.Prefabs, "Harvester") };

        level.Farm = Field(level.Root, rows, columns);

        level.Levels = Child(level.Root, "LevelManager").AddComponent<LevelManager>();
        level.Gameplay.levelsManager = level.Levels;
        // The task's FarmIndex 0 picks allFarms[0], the field built above.
        level.Levels.allFarms = new[] { level.Farm };
        level.Levels.levels = new[]
        {
            new LevelManager.Level
            {
                Name = "Cultivate",
                StartMessage = "Cultivate the field",
                LevelEntity = Child(level.Root, "Level 1 objects"),
                levelTasks = new[] { new LevelManager.LevelTask { FarmIndex = 0, farmersTask = FarmersJob.cultivate } }
            }
        };
        return level;
    }

    /// <summary>The HUD, with blank placeholders for its panels, labels and buttons.</summary>
    public static HUDMenuEventListner BuildHud(GameObject parent)
    {
        var hud = Child(parent, "HUD").AddComponent<HUDMenuEventListner>();
        var progressBar = Child(hud.gameObject, "ProgressBar");
        progressBar.AddComponent<Animator>();
        hud.progressLabel = Child(progressBar, "progressLabel").AddComponent<UILabel>();
        // Fill runs after progressLabel is set, so that label is kept; the buttons and
        // tutorialPanel used on the next lines exist only because Fill created them.
        Placeholders.Fill(hud);
        hud.boostBtn.AddComponent<TweenScale>();
        hud.leftRespawnBtn.AddComponent<TweenScale>();
        Child(hud.tutorialPanel, "tutorialLabel").AddComponent<UILabel>();
        return hud;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        // Passing false keeps the child's local position, rotation and scale, so positions set
        // later are relative to the parent.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>A farm vehicle prefab: tag FarmerVehicle, a trigger collider, a body and a turning reel.</summary>
    static GameObject Vehicle(GameObject prefabs, string name)
    {
        var vehicle = Child(prefabs, name);
        vehicle.tag = "FarmerVehicle";
        vehicle.AddComponent<Rigidbody>();
        var box = vehicle.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(2f, 2f, 3f);
        vehicle.AddComponent<VehicleInput>();
        vehicle.AddComponent<VehicleViewConfig>();
        vehicle.AddComponent<VehicleAudio>();
        var harvester = vehicle.AddComponent<Harvester>();
        Child(vehicle, "Reel").AddComponent<TweenRotation>().enabled = false;
        harvester.trashParticles = Child(vehicle, "Trash").AddComponent<ParticleSystem>();
        return vehicle;
    }

    public static FarmHandler Field(GameObject root, int rows, int columns)
    {
        var field = Child(root, "Field");
        field.tag = "Field";
        var fieldCollider = field.AddComponent<BoxCollider>();
        fieldCollider.isTrigger = true;
        // The box is centred on the block grid with a margin; for 10 by 10, blocks sit at x and z
        // 0 to 18, giving centre (9, 0, 9) and size (24, 2, 24), which reaches 3 units past the
        // outermost block centres.
        fieldCollider.center = new Vector3(columns - 1, 0, rows - 1);
        fieldCollider.size = new Vector3(2 * columns + 4, 2, 2 * rows + 4);
        field.AddComponent<MeshRenderer>();

        var farm = field.AddComponent<FarmHandler>();
        farm.barrenMat = new Material { name = "Barren" };
        farm.cultivatedMat = new Material { name = "Cultivated" };
        farm.vehicleStartPos = Child(field, "VehicleStart").transform;
        // Row 0 runs along +x from x = 0, so a start at x = -4 turned 90 degrees about y faces
        // along that row, 4 units before the first block.
        farm.vehicleStartPos.localPosition = new Vector3(-4, 0, 0);
        farm.vehicleStartPos.localRotation = Quaternion.Euler(0, 90, 0);
        // The crop blocks are made children of this object, so while it is inactive they are
        // inactive too.
        farm.finishAt83 = Child(field, "FinishAt83");
        farm.finishAt83.AddComponent<BoxCollider>().enabled = false;
        farm.finishAt83.SetActive(false);
        farm.finish4x5 = Child(field, "Finish4x5");
        farm.finish4x5.AddComponent<BoxCollider>();
        farm.finish4x5.SetActive(false);
        // Three hidden spray and three hidden harvest objects are created as direct children of
        // the field.
        farm.sprayCrops = new GameObject[3];
        farm.harvestCrops = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            farm.sprayCrops[i] = Child(field, "SprayCrop " + i);
            farm.sprayCrops[i].SetActive(false);
            farm.harvestCrops[i] = Child(field, "HarvestCrop " + i);
            farm.harvestCrops[i].SetActive(false);
        }

        for (int r = 0; r < rows; r++)
            for (int c = 0; c < columns; c++)
            {
                // n counts blocks from 1 to rows × columns, row by row.
                int n = r * columns + c + 1;
                var block = Child(farm.finishAt83, "Crop (" + n + ")");
                block.tag = "FieldBlock";
                // Even rows run left to right and odd rows right to left; with 10 columns, block
                // 10 sits at (18, 0, 0) and block 11 at (18, 0, 2), right beside it.
                block.transform.localPosition = new Vector3(2 * (r % 2 == 0 ? c : columns - 1 - c), 0, 2 * r);
                block.AddComponent<BoxCollider>().size = new Vector3(1, 1, 1);
                block.AddComponent<CropHandler>();
            }
        return farm;
    }
}

/// <summary>
/// Gives every unset public object field of a component a blank, hidden placeholder child: a GameObject,
/// or a GameObject holding the field's component type (arrays of components get one). The HUD's car
/// (VehicleParent) is left unset: the HUD finds it by tag once a car exists.
/// </summary>
public static class Placeholders
{
    /// <summary>
    /// Only public instance fields are visited; under defaults to the component's own object.
    /// </summary>
    public static void Fill(Component component, GameObject under = null)
    {
        under = under ?? component.gameObject;
        foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // The Unity boolean test also treats a destroyed object as unset, so a live reference
            // is kept while a null or destroyed one is replaced.
            if (field.GetValue(component) is Object set && set) continue;
            var type = field.FieldType;
            if (type == typeof(VehicleParent)) continue;
            if (type == typeof(GameObject))
                field.SetValue(component, Hidden(FarmLevel.Child(under, field.Name)));
            else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                field.SetValue(component, Holder(under, field.Name, type));
            else if (type.IsArray && typeof(Component).IsAssignableFrom(type.GetElementType()))
            {
                // An array of components gets exactly one element, held on its own hidden child.
                var array = System.Array.CreateInstance(type.GetElementType(), 1);
                array.SetValue(Holder(under, field.Name, type.GetElementType()), 0);
                field.SetValue(component, array);
            }
        }
    }

    static Component Holder(GameObject under, string name, System.Type type)
    {
        var holder = Hidden(FarmLevel.Child(under, name));
        var added = holder.AddComponent(type);
        // An OfferSnippet also gets a Text on the same holder, so its Text field is not left null.
        if (added is OfferSnippet offer) offer.Text = holder.AddComponent<Text>();
        return added;
    }

    static GameObject Hidden(GameObject go)
    {
        // Deactivating the placeholder stops its components from running even once the level's
        // Root is activated.
        go.SetActive(false);
        return go;
    }
}
