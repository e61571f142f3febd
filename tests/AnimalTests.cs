/*
 * Xunit tests that drive AnimalHandler, AnimalGrounpManager and HealthManager inside a level that
 * the constructor builds with FarmLevel.Build. Each test that calls Go first adds its objects
 * through Child and Animal, then calls Go, which turns on L.Root and runs one frame. After that,
 * time is stepped with Engine.Frame, Frames and Run. The asserts check startTask, animator bools,
 * targets, health, score, HUD text and the game state reported by the GameManager singleton.
 */
using FarmSim;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class AnimalTests : EngineTest
{
    readonly FarmLevel L;

    public AnimalTests()
    {
        L = FarmLevel.Build(1, 1);
        // The required score of 100 is far above the 5 points any test earns, so the damage test
        // can expect the state to stay GAMEPLAY after a kill.
        L.Levels.levels[0].levelTasks[0].RequiredScore = 100;
    }

    GameObject Child(string name, Vector3 at = default, GameObject parent = null)
    {
        // The object is parented under L.Root unless another parent is given, and the position is
        // set after parenting, so `at` is a world position.
        var go = FarmLevel.Child(parent ?? L.Root, name);
        go.transform.position = at;
        return go;
    }

    AnimalHandler Animal(Vector3 at, GameObject parent = null)
    {
        // The collider and the NavMeshAgent are added before the AnimalHandler, so both already
        // exist when the handler is added.
        var go = Child("Animal", at, parent);
        go.AddComponent<BoxCollider>();
        go.AddComponent<NavMeshAgent>();
        var a = go.AddComponent<AnimalHandler>();
        AnimationTag T(string s) => new AnimationTag(s, false);
        (a.WalkTag, a.RunTag, a.FeedTag, a.AttackTag, a.ChaseTag) = (T("walk"), T("run"), T("feed"), T("attack"), T("chase"));
        a.DeathTag = new AnimationTag("death", true);
        a.centerForwardTransform = go.transform;
        return a;
    }

    void Go() { L.Root.SetActive(true); Engine.Frame(); }
    static Animator Anim(AnimalHandler a) => a.GetComponent<Animator>();
    static GameManager.GameState State => SingeltonBase<GameManager>.Instance.GetCurrentGameState();

    [Fact]
    public void WolfChasesItsTargetAttacksInRangeAndDamagesIt()
    {
        var prey = Child("Prey", new Vector3(10, 0, 40)).AddComponent<HealthManager>();
        prey.DamageDepleter = 5;
        var wolf = Animal(new Vector3(0, 0, 40));
        wolf.IsWolf = true;
        wolf.AttackDamage = 25;
        Go();
        L.Gameplay.CanApplyDamage = true;
        wolf.SetTarget(prey.transform);
        Engine.Run(1f);
        Assert.Equal(AnimalTask.Chasing, wolf.startTask);
        Assert.True(Anim(wolf).GetBool("chase"));
        Engine.Run(2f);
        Assert.Equal(AnimalTask.Attack, wolf.startTask);
        // After three seconds in total, the wolf should be within ThresholdDistance of the prey,
        // which started 10 units away.
        Assert.True(Vector3.Distance(wolf.transform.position, prey.transform.position) <= wolf.ThresholdDistance);
        Assert.True(Anim(wolf).GetBool("attack"));
        Assert.True(wolf.GetComponent<NavMeshAgent>().isStopped);
        wolf.ApplyDamage(); // the attack animation's event
        // The hit takes off AttackDamage less the prey's DamageDepleter: 100 - (25 - 5) = 80.
        Assert.Equal(100 - (25 - 5), prey.HealthCount);
    }

    [Fact]
    public void AttackWaitsForAttackRateAndTargetLeavingRangeSwitchesBackToChase()
    {
        var wolf = Animal(new Vector3(0, 0, 40));
        wolf.AttackRate = 1f;
        var prey = Child("Prey", new Vector3(1, 0, 40)).transform;
        Go();
        wolf.SetTarget(prey);
        Engine.Frames(2);
        var anim = Anim(wolf);
        // The bool is cleared by hand, so the test can see when the next attack sets it again: it
        // is still off at 0.8 s and back on by 1.1 s, which matches AttackRate = 1.
        anim.SetBool("attack", false);
        Engine.Run(0.8f);
        Assert.False(anim.GetBool("attack"));
        Engine.Run(0.3f);
        Assert.True(anim.GetBool("attack"));
        prey.position += new Vector3(20, 0, 0);
        // After the prey moves 20 units away, the wolf keeps attacking for 0.9 s and is chasing by
        // 1.1 s, so the switch comes within one attack period.
        Engine.Run(0.9f);
        Assert.Equal(AnimalTask.Attack, wolf.startTask);
        Engine.Run(0.2f);
        Assert.Equal(AnimalTask.Chasing, wolf.startTask);
        Assert.True(anim.GetBool("chase"));
        prey.position = wolf.transform.position; // back in range: no queued switch forces a chase again
        Engine.Run(0.2f);
        Assert.Equal(AnimalTask.Attack, wolf.startTask);
    }

    [Fact]
    public void OnlyAFarmVehicleHitKillsAndANearbyEnemyTakesOverTheChase()
    {
        var prey = Child("Prey", new Vector3(30, 0, 40)).transform;
        var wolf = Animal(new Vector3(0, 0, 40));
        var enemy = Animal(new Vector3(5, 0, 40));
        wolf.NearbyEnemy = enemy;
        wolf.Target = prey;
        // A plain collider at the wolf's position must not kill it; the wolf stays Idle.
        Child("Rock", wolf.transform.position).AddComponent<BoxCollider>();
        Go();
        Engine.Frame();
        Assert.Equal(AnimalTask.Idle, wolf.startTask);
        // The tractor is not under L.Root; its FarmerVehicle tag sits on the parent, while its
        // collider is on the child "Body".
        var tractor = new GameObject("Tractor") { tag = "FarmerVehicle" };
        tractor.transform.position = wolf.transform.position;
        FarmLevel.Child(tractor, "Body").AddComponent<BoxCollider>();
        Engine.Frame();
        Assert.Equal(AnimalTask.Death, wolf.startTask);
        Assert.True(Anim(wolf).GetBool("death"));
        Assert.True(wolf.GetComponent<Rigidbody>().isKinematic);
        Assert.False(wolf.GetComponent<Collider>().enabled);
        // When the wolf dies, its NearbyEnemy takes over the wolf's target and starts chasing it.
        Assert.Same(prey, enemy.Target);
        Assert.Equal(AnimalTask.Chasing, enemy.startTask);
        wolf.SetTarget(tractor.transform);
        // A dead animal keeps its old target, and SetTarget is ignored.
        Assert.Same(prey, wolf.Target);
        Engine.Run(2f);
        // Two seconds later the wolf has been destroyed, and a destroyed object compares equal to
        // null.
        Assert.True(wolf == null);
    }

    [Fact]
    public void AnimalGoesIdleInAnIdleZoneOrAtItsTargetWhenItCannotAttack()
    {
        // The idle-zone trigger at x = 5 lies between the wolf at x = 0 and its prey at x = 20.
        // The lamb cannot attack, and its target is only 4 units away.
        var zone = Child("Zone", new Vector3(5, 0, 40));
        zone.tag = "IdleZone";
        zone.AddComponent<BoxCollider>().isTrigger = true;
        var wolf = Animal(new Vector3(0, 0, 40));
        var lamb = Animal(new Vector3(0, 0, 50));
        lamb.CanAttack = false;
        Go();
        wolf.SetTarget(Child("Prey", new Vector3(20, 0, 40)).transform);
        lamb.SetTarget(Child("Ewe", new Vector3(0, 0, 54)).transform);
        Engine.Run(2f);
        foreach (var a in new[] { wolf, lamb })
        {
            Assert.Equal(AnimalTask.Idle, a.startTask);
            Assert.True(a.IsNeutralized);
            Assert.True(a.GetComponent<NavMeshAgent>().isStopped);
            Assert.False(Anim(a).GetBool("attack"));
        }
    }

    [Fact]
    public void SheepGrowsWithTheLevelAndWalksAtRandomAtItsSpeed()
    {
        UserPrefs.currentLevel = L.Levels.levels[0].ActualGameIndex = 5;
        var sheep = Animal(new Vector3(0, 0, 40));
        sheep.isSheep = true;
        sheep.startTask = AnimalTask.RandomWalk;
        sheep.walkSpeed = 2f;
        Go();
        // Worked example: at level 5 the size is 0.5 + (5 - 1) * 0.05 = 0.7 on every axis.
        float size = 0.5f + (UserPrefs.currentLevel - 1) * 0.05f;
        Assert.Equal(new Vector3(size, size, size), sheep.transform.localScale);
        var anim = Anim(sheep);
        // The test waits up to 500 frames for a random walk to begin, then checks that one frame
        // moves the sheep by forward * walkSpeed * FrameTime.
        for (int i = 0; i < 500 && !anim.GetBool("walk"); i++) Engine.Frame();
        Engine.Frames(2);
        var p = sheep.transform.position;
        Engine.Frame();
        Assert.True(Vector3.Distance(sheep.transform.position - p, sheep.transform.forward * sheep.walkSpeed * Engine.FrameTime) < 1e-3f);
        // The test waits up to 150 frames for the walk to end; after that, a frame must leave the
        // sheep where it was.
        for (int i = 0; i < 150 && anim.GetBool("walk"); i++) Engine.Frame();
        Assert.False(anim.GetBool("walk"));
        p = sheep.transform.position;
        Engine.Frame();
        Assert.Equal(p, sheep.transform.position);
    }

    [Fact]
    public void GroupSetsTargetsAfterOneSecondThenNeutralizesAndReports()
    {
        var group = Child("Pack").AddComponent<AnimalGrounpManager>();
        group.SetTargetInStart = true;
        group.Targert = Child("Prey", new Vector3(30, 0, 40)).transform;
        var pack = new[] { Animal(new Vector3(0, 0, 40), group.gameObject), Animal(new Vector3(3, 0, 40), group.gameObject) };
        Go();
        Engine.Run(0.9f);
        // At 0.9 s the group has not yet handed out its target; by 1.1 s every animal chases it.
        Assert.Null(pack[0].Target);
        Engine.Run(0.2f);
        Assert.All(pack, a => Assert.Equal((group.Targert, AnimalTask.Chasing), (a.Target, a.startTask)));
        group.IsRecoiling = true;
        Assert.False(group.HasRecoiled());
        Assert.False(group.IsGroupNeutralized());
        var other = Child("Other").transform;
        group.TriggerAllAnimals(other);
        Assert.All(pack, a => Assert.Same(other, a.Target));
        // TriggerAllAnimals retargets each animal but leaves the group's own Targert unchanged.
        Assert.NotSame(other, group.Targert);
        group.NeutralizeAnimals();
        Assert.All(pack, a => Assert.Equal((AnimalTask.Idle, true), (a.startTask, a.IsNeutralized)));
        Assert.True(group.HasRecoiled());
        Assert.False(group.IsRecoiling);
        Assert.True(group.IsGroupNeutralized());
    }

    [Fact]
    public void DamageLowersHealthAlertsOnceAndDeathScoresKillsAndShowsThePickup()
    {
        var sheep = Animal(new Vector3(0, 0, 40));
        var health = sheep.gameObject.AddComponent<HealthManager>();
        health.HealthMode = Mode.Animal;
        health.DamageDepleter = 10;
        health.Score = 5;
        health.healthBar = Child("Bar").AddComponent<UnityEngine.UI.Image>();
        health.healthBar.gameObject.SetActive(false);
        var pickup = Child("Pickup");
        pickup.SetActive(false);
        health.ObjectToShow = pickup.transform;
        var other = Child("Other").transform;
        Go();
        health.ApplyDamage(30);
        // The first hit leaves 100 - (30 - 10) = 80, and the bar's fill is HealthCount / 100.
        Assert.Equal(100 - (30 - 10), health.HealthCount);
        Assert.Equal(health.HealthCount / 100, health.healthBar.fillAmount);
        Assert.True(health.healthBar.gameObject.activeSelf);
        // The first hit does not set a target; the second hit (80 - 30 = 50) sets the player as
        // the target and starts a chase.
        Assert.Null(sheep.Target);
        health.ApplyDamage(40);
        Assert.Same(L.Player.transform, sheep.Target);
        Assert.Equal(AnimalTask.Chasing, sheep.startTask);
        sheep.SetTarget(other);
        health.ApplyDamage(20);
        // The third hit (50 - 10 = 40) keeps the target chosen through SetTarget, because the
        // alert happens only once.
        Assert.Same(other, sheep.Target);
        health.ApplyDamage(50);
        // The first 50 brings health to 0; the second hit on the dead sheep must not add Score
        // again.
        health.ApplyDamage(50); // a dead sheep scores once
        Assert.Equal(health.Score, L.Gameplay.Score);
        Assert.Equal(AnimalTask.Death, sheep.startTask);
        Engine.Run(1.1f);
        // By 1.1 s after the death, the pickup is active and the HUD shows its message. Two
        // seconds later the level is still in GAMEPLAY.
        Assert.True(pickup.activeSelf);
        Assert.Equal("Quickly! GO and Pickup the Sheep!", L.Hud.MessageText.text);
        Engine.Run(2f);
        Assert.Equal(GameManager.GameState.GAMEPLAY, State);
    }

    [Fact]
    public void CriticalDeathFailsTheLevelAfterTwoSeconds()
    {
        var health = L.Player.AddComponent<HealthManager>();
        health.IsCritical = true;
        Go();
        health.ApplyDamage(100);
        // Death of a critical object changes the state somewhere between 1.9 s and 2.1 s.
        Engine.Run(1.9f);
        Assert.Equal(GameManager.GameState.GAMEPLAY, State);
        Engine.Run(0.2f);
        Assert.Equal(GameManager.GameState.CRASHED, State);
    }
}
