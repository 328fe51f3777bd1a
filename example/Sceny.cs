// The host's part: the two scenes of the game, built in code as Godot would load them from .tscn files.
using Godot;

public static class Sceny
{
    /// <summary>
    /// Key under which the enemy scene is cached; ResourceLoader.Load with this path returns that
    /// PackedScene.
    /// </summary>
    public const string SciezkaWroga = "res://Sceny/Postacie/Wrog.tscn";

    public static void Zaladuj(SceneTree drzewo)
    {
        // Registered before the level is added, so the enemy scene is already in the cache when
        // the _Ready methods of the level's nodes run during ChangeSceneToPacked.
        new PackedScene(Wrog).TakeOverPath(SciezkaWroga);
        drzewo.ChangeSceneToPacked(new PackedScene(Poziom));
    }

    /// <summary>
    /// The level runs along negative Z: start at 0, checkpoints at -20 and -40, the trap at -50,
    /// the door at -80 and the boss at -120. It is built outside the tree, so no _Ready runs until
    /// it is added under root.
    /// </summary>
    static Node Poziom()
    {
        var poziom = new Node3D { Name = "Poziom" };
        var gracz = Dodaj<Gracz>(poziom, "Gracz", Vector3.Zero, "Gracz");
        // Binary 101 sets bits 0 and 2, which are collision layers 1 and 3.
        gracz.CollisionMask = 0b101;
        Dodaj<Label>(Dodaj<HpBar>(gracz, "HpBar"), "Text");
        // Kark sits 1.6 above the player's origin, and the main camera hangs under it.
        Dodaj<Camera3D>(Dodaj<Node3D>(gracz, "Kark", new(0, 1.6f, 0)), "Kamera");
        Dodaj<Camera3D>(Dodaj<SubViewport>(Dodaj<Node>(gracz, "Viewmodel"), "X"), "ViewmodelKamera");
        Animacje(gracz, ("Atak", 0.5), ("Blok", 0.5));
        Timery(gracz, ("DlugoscDasha", 0.2), ("CooldownDasha", 1), ("IFrames", 0.5));
        Dodaj<Sprite2D>(gracz, "Flash").Visible = false;
        Obszar<Area3D>(gracz, "Obszar", Vector3.Zero);

        // Only Start is in group Checkpoint, which Stan reports through GetFirstNodeInGroup; the
        // other two markers are in groups of their own names.
        Dodaj<Marker3D>(poziom, "Start", Vector3.Zero, "Checkpoint");
        Dodaj<Marker3D>(poziom, "Checkpoint1", new(0, 0, -20), "Checkpoint1");
        Dodaj<Marker3D>(poziom, "Checkpoint2", new(0, 0, -40), "Checkpoint2");
        Obszar<Check>(poziom, "Check1", new(0, 0, -18));
        Obszar<Check>(poziom, "Check2", new(0, 0, -38));
        Dodaj<Checkpointy>(poziom, "KontrolaCheckpointowa", null, "KontrolaCheckpointowa");
        // This marker keeps the name Checkpoint1 because its parent is CheckArea, not the level,
        // and its position (0, 0, -2) is taken relative to CheckArea.
        Dodaj<Marker3D>(Obszar<CheckArea>(poziom, "CheckArea", new(10, 0, -10)), "Checkpoint1", new(0, 0, -2));
        Obszar<Upadek>(poziom, "Upadek", new(0, -10, -20));
        Obszar<Gap>(poziom, "Gap", new(0, -10, -45));

        var pulapka = Obszar<Event>(poziom, "Pulapka", new(0, 0, -50));
        Dodaj<OmniLight3D>(pulapka, "WeaponLight");
        // WeaponLight and the wave node are children of the trap area, so they are found under
        // Pulapka.
        Dodaj<FaleWrogow1>(pulapka, "FaleWrogow").JakaFala = 1;
        // Four hidden lights at height 5 and Z = -60, -70, -80 and -90, each in a group of its own
        // name; Stan lists only the visible ones.
        for (var i = 1; i <= 4; i++)
            Dodaj<Swiatlo>(poziom, "Swiatlo" + i, new(0, 5, -50 - 10 * i), "Swiatlo" + i).Visible = false;
        poziom.GetNode<Swiatlo>("Swiatlo1").LightColor = new Color(1, 0, 0);
        // The door's shape starts disabled, which Stan prints as open.
        Dodaj<CollisionShape3D>(Dodaj<Drzwi>(poziom, "Drzwi", new(0, 0, -80), "Drzwi1"), "Ksztalt").Disabled = true;
        // Spawn1 and Spawn2 share group Spawn1-1, while Spawn3 is alone in Spawn1-2.
        Dodaj<SpawnWrogow>(poziom, "Spawn1", new(-15, 0, -70), "Spawn1-1");
        Dodaj<SpawnWrogow>(poziom, "Spawn2", new(15, 0, -70), "Spawn1-1");
        Dodaj<SpawnWrogow>(poziom, "Spawn3", new(0, 0, -75), "Spawn1-2");

        Obszar<AktywacjaAreny>(poziom, "AktywacjaAreny", new(0, 0, -90));
        Obszar<Arena>(poziom, "Arena", new(0, 0, -95), "Arena");
        Obszar<WejscieDoBossa>(poziom, "WejscieDoBossa", new(0, 0, -100));
        var boss = Dodaj<Boss>(poziom, "Boss", new(0, 0, -120), "Boss");
        Dodaj<NavigationAgent3D>(boss, "Nawigacja");
        Animacje(boss, ("Charge", 1), ("Atak", 1), ("Kopniak", 1), ("Stunned", 2));
        foreach (var nazwa in new[] { "Hitbox", "UpperHurtbox", "LowerHurtbox", "StrefaKopniaka" })
            Obszar<Area3D>(boss, nazwa, Vector3.Zero);
        Timery(boss, ("SzansaNaAtak", 1), ("IFrames", 0.5));
        // Hidden at start, so Stan prints 'ukryty' until it is shown.
        Dodaj<BossHpBar>(poziom, "BossHpBar", null, "BossBar").Visible = false;
        Dodaj<FpsDisplay>(poziom, "FpsDisplay");
        return poziom;
    }

    /// <summary>
    /// Called by each Instantiate of the enemy scene, so every enemy gets fresh nodes of its own.
    /// </summary>
    static Node Wrog()
    {
        var wrog = new Wrog { Name = "Wrog" };
        Dodaj<NavigationAgent3D>(wrog, "Nawigacja");
        var szkielet = Dodaj<Skeleton3D>(wrog, "Szkielet");
        Dodaj<PhysicalBone3D>(szkielet, "Physical Bone SpineDown");
        Dodaj<PhysicalBone3D>(szkielet, "Physical Bone SpineUp");
        foreach (var nazwa in new[] { "Hitbox", "ObszarAtaku", "Hurtbox" })
            Obszar<Area3D>(wrog, nazwa, Vector3.Zero);
        var pasek = Dodaj<Healthbar>(wrog, "Healthbar", new(0, 2, 0));
        pasek.Visible = false;
        Dodaj<Health>(Dodaj<SubViewport>(pasek, "Pasek"), "Health");
        Animacje(wrog, ("Atak", 0.8), ("Stunned", 1.5));
        Timery(wrog, ("CzasSmierci", 3), ("IFrames", 0.3));
        Dodaj<CollisionShape3D>(wrog, "Kolizja");
        return wrog;
    }

    /// <summary>
    /// Groups and position are set before AddChild, so both are in place if the parent is already
    /// in the tree and the node's _Ready runs inside that call. The position is dropped for nodes
    /// that are not Node3D, and AddChild renames a clashing name, so the returned node may carry a
    /// name other than nazwa.
    /// </summary>
    static T Dodaj<T>(Node rodzic, string nazwa, Vector3? pozycja = null, params string[] grupy) where T : Node, new()
    {
        var wezel = new T { Name = nazwa };
        if (pozycja is Vector3 p && wezel is Node3D wezel3D) wezel3D.Position = p;
        foreach (var grupa in grupy) wezel.AddToGroup(grupa);
        rodzic.AddChild(wezel);
        return wezel;
    }

    /// <summary>
    /// An area of type T placed like Dodaj does, with a child CollisionShape3D named Ksztalt added
    /// after the area has joined its parent.
    /// </summary>
    static T Obszar<T>(Node rodzic, string nazwa, Vector3 pozycja, params string[] grupy) where T : Area3D, new()
    {
        var obszar = Dodaj<T>(rodzic, nazwa, pozycja, grupy);
        Dodaj<CollisionShape3D>(obszar, "Ksztalt");
        return obszar;
    }

    /// <summary>
    /// Puts an AnimationPlayer named Animacje under the parent, with each listed animation's length
    /// in seconds.
    /// </summary>
    static void Animacje(Node rodzic, params (string Nazwa, double Dlugosc)[] dlugosci)
    {
        var animacje = Dodaj<AnimationPlayer>(rodzic, "Animacje");
        foreach (var (nazwa, dlugosc) in dlugosci) animacje.Lengths[nazwa] = dlugosc;
    }

    /// <summary>
    /// Puts a plain Node named Timery under the parent, holding one one-shot Timer per entry with
    /// that WaitTime; none of them is started here.
    /// </summary>
    static void Timery(Node rodzic, params (string Nazwa, double Czas)[] czasy)
    {
        var timery = Dodaj<Node>(rodzic, "Timery");
        foreach (var (nazwa, czas) in czasy)
        {
            var timer = Dodaj<Timer>(timery, nazwa);
            timer.WaitTime = czas;
            timer.OneShot = true;
        }
    }
}
