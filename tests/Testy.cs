// One test a job of shared/jobs.md, driving the game through the start's own commands (example/Gospodarz).
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit creates a new Testy for each test, so every test starts with its own Gospodarz. The
/// assembly attribute stops tests from running in parallel because they share static state such as
/// Engine.TimeScale, Input.MouseMode and Area3D.FlushingQueries.
/// </summary>
public class Testy
{
    readonly Gospodarz g = new();
    /// <summary>
    /// These properties read through g on each access, so after a respawn they return the
    /// replacement node, not the one seen earlier.
    /// </summary>
    Gracz Gracz => g.Gracz;
    Node Poziom => g.Poziom;
    Boss Boss => Poziom.GetNode<Boss>("Boss");
    /// <summary>
    /// This list is rebuilt from the "Wrog" group on each call. A killed enemy leaves that group,
    /// so the count holds only live enemies.
    /// </summary>
    List<Wrog> Wrogowie => g.Drzewo.GetNodesInGroup("Wrog").Cast<Wrog>().ToList();

    /// <summary>
    /// This runs the commands in order and drops the reply from Wykonaj, so a rejection like the
    /// "nie rozumiem" reply checked in AktywacjaArenyZapalaSwiatlaIBudziBossa goes unchecked here.
    /// </summary>
    void K(params string[] polecenia) => Array.ForEach(polecenia, p => g.Wykonaj(p));
    /// <summary>
    /// Invariant formatting keeps a decimal point whatever the current culture, so 0.35 becomes
    /// "wait 0.35" and never "wait 0,35".
    /// </summary>
    void Czekaj(double sekundy) => g.Wykonaj(FormattableString.Invariant($"wait {sekundy}"));
    /// <summary>
    /// Press and release happen in the same instant, with no wait between them.
    /// </summary>
    void Klik(string przycisk = "Mouse1") => K("press " + przycisk, "release " + przycisk);
    /// <summary>
    /// This reports the player's "Obszar" area entering the enemy's "Hitbox" directly, with no
    /// physics involved. Area3D.Report drops it unless the Hitbox is in the tree and has an enabled
    /// CollisionShape3D child.
    /// </summary>
    void Trafienie(Wrog wrog) => wrog.GetNode<Area3D>("Hitbox").ReportAreaEntered(Gracz.GetNode<Area3D>("Obszar"));
    bool Swieci(int i) => Poziom.GetNode<Swiatlo>("Swiatlo" + i).Visible;

    /// <summary>
    /// One click, then two hits 0.35 s apart, then 0.2 s more; the wave test applies this to each
    /// enemy before recounting the "Wrog" group.
    /// </summary>
    void Zabij(Wrog wrog)
    {
        Klik();
        Trafienie(wrog);
        Czekaj(0.35);
        Trafienie(wrog);
        Czekaj(0.2);
    }

    [Fact]
    public void ChodzenieISkok()
    {
        // Holding W for 1 s puts the player at z = -5, so walking moves 5 units per second along
        // -Z.
        K("press W");
        Czekaj(1);
        Assert.Equal(-5, Gracz.Position.Z, 2);
        Assert.Equal("Chodzenie", Gracz.Animacje.CurrentAnimation);
        // The jump is above 0.5 within 0.3 s and back down 1 s later, where the stub's
        // MoveAndSlide clamps y to exactly 0.
        K("release W", "press Space");
        Czekaj(0.3);
        Assert.True(Gracz.Position.Y > 0.5f);
        Czekaj(1);
        Assert.Equal(0, Gracz.Position.Y);
        Assert.Equal("Idle", Gracz.Animacje.CurrentAnimation);
    }

    [Fact]
    public void RozgladanieMysza()
    {
        // Mouse motion before any click leaves Kark unturned.
        K("mouse 100 0");
        Assert.Equal(0, Gracz.Kark.Rotation.Y);
        Klik();
        // 157.08 × 0.01 ≈ π/2 and 50 × 0.01 = 0.5, so both axes turn by -0.01 radian per unit of
        // motion.
        K("mouse 157.08 50", "press W");
        Assert.Equal(-MathF.PI / 2, Gracz.Kark.Rotation.Y, 3);
        Assert.Equal(-0.5f, Gracz.Kamera.Rotation.X, 3);
        // With Kark turned by -π/2, the still-held W now moves the player 5 units along +X instead
        // of -Z.
        Czekaj(1);
        Assert.Equal(5, Gracz.Position.X, 2);
        Assert.Equal(Gracz.Kamera.GlobalTransform.Basis.Z, Gracz.Viewmodel.GlobalTransform.Basis.Z);
        Assert.Equal(Gracz.Kamera.GlobalPosition, Gracz.Viewmodel.GlobalPosition);
        // After Escape the mouse is visible and further motion leaves the yaw as it was.
        K("press Escape", "mouse 100 0");
        Assert.Equal(Input.MouseModeEnum.Visible, Input.MouseMode);
        Assert.Equal(-MathF.PI / 2, Gracz.Kark.Rotation.Y, 3);
    }

    [Fact]
    public void DashICooldown()
    {
        Czekaj(0.1);
        K("press Shift");
        Czekaj(0.1);
        Assert.Equal(25, Gracz.Speed);
        Assert.False(Gracz.GetCollisionMaskValue(3));
        K("release Shift");
        Czekaj(0.2);
        // A second Shift 0.3 s after the first leaves Speed at the walking 5, and layer 3 stays
        // cleared until about 1 s later.
        K("press Shift");
        Czekaj(0.1);
        Assert.Equal(5, Gracz.Speed);
        Assert.False(Gracz.GetCollisionMaskValue(3));
        K("release Shift");
        Czekaj(1);
        Assert.True(Gracz.GetCollisionMaskValue(3));
        // Shift pressed together with Space gives Speed 10, still held at 0.3 s, and back to 5 by
        // 1.3 s.
        K("press Shift", "press Space");
        Czekaj(0.3);
        Assert.Equal(10, Gracz.Speed);
        Czekaj(1);
        Assert.Equal(5, Gracz.Speed);
    }

    [Fact]
    public void AtakIBlok()
    {
        // The first click does not leave the player attacking.
        Klik();
        Assert.False(Gracz.Atakuje);
        // With both buttons pressed in this order, "Atak" plays and no parry starts.
        K("press Mouse1", "press Mouse2");
        Assert.Equal("Atak", Gracz.Animacje.CurrentAnimation);
        Assert.False(Gracz.Paruje);
        K("release Mouse1", "release Mouse2");
        Czekaj(0.5);
        Assert.False(Gracz.Atakuje);
        // In the other order, a parry begun first keeps the following click from attacking, and
        // the parry is over within 0.5 s.
        Klik("Mouse2");
        Klik();
        Assert.True(Gracz.Paruje);
        Assert.False(Gracz.Atakuje);
        Czekaj(0.5);
        Assert.False(Gracz.Paruje);
    }

    [Fact]
    public void ObrazeniaIFramesISmierc()
    {
        // This keeps the first player object, since Gracz returns the replacement once this one
        // dies.
        var gracz = Gracz;
        K("area Boss/UpperHurtbox", "area Boss/UpperHurtbox");
        Assert.Equal(40, gracz.Hp);
        Assert.Equal("40", gracz.HpBar.Text.Text);
        Czekaj(0.5);
        // A third hit 0.5 s after the first two kills the player; within 0.1 s a new player stands
        // at the origin with 100 HP.
        K("area Boss/UpperHurtbox");
        Czekaj(0.1);
        Assert.NotSame(gracz, Gracz);
        Assert.Equal(100, Gracz.Hp);
        Assert.Equal(Vector3.Zero, Gracz.Position);
    }

    [Fact]
    public void ParowanieLeczyIZamrazaCzas()
    {
        // T spawns the enemies. After the boss's lower hurtbox hit, a parry and the enemy's
        // hurtbox hit, the player has 85 HP, that enemy is stunned, time is stopped and Flash
        // shows.
        K("press T", "area Boss/LowerHurtbox");
        Klik();
        Klik("Mouse2");
        K("area Spawn1/Wrog/Hurtbox");
        Assert.Equal(85, Gracz.Hp);
        Assert.True(Poziom.GetNode<Wrog>("Spawn1/Wrog").Stunned);
        Assert.Equal(0, Engine.TimeScale);
        Assert.True(Gracz.GetNode<Sprite2D>("Flash").Visible);
        // A hit taken while the parry holds brings HP back to 100.
        K("area Boss/UpperHurtbox");
        Assert.Equal(100, Gracz.Hp);
        // The 0.3 s wait still passes while TimeScale is 0, and by its end both time and Flash are
        // back to normal.
        Czekaj(0.3);
        Assert.Equal(1, Engine.TimeScale);
        Assert.False(Gracz.GetNode<Sprite2D>("Flash").Visible);
    }

    [Fact]
    public void UpadekIOdrodzenie()
    {
        // Walking away for 0.5 s first shows that each fall zone moves the player back to the
        // origin, rather than leaving them already there.
        foreach (var strefa in new[] { "Upadek", "Gap" })
        {
            K("press W");
            Czekaj(0.5);
            K("release W", "body " + strefa);
            Assert.Equal(Vector3.Zero, Gracz.Position);
        }
    }

    [Fact]
    public void CheckpointyPrzesuwajaOdrodzenie()
    {
        // Entering CheckArea moves the respawn point to (10, 0, -12).
        K("body CheckArea", "body Upadek");
        Assert.Equal(new Vector3(10, 0, -12), Gracz.Position);
        // After Check1, entering CheckArea again does not bring the respawn back to (10, 0, -12).
        K("wait 0.1", "body Check1", "body CheckArea", "body Upadek");
        Assert.Equal(new Vector3(0, 0, -20), Gracz.Position);
        // Likewise Check1 entered after Check2 leaves the respawn at (0, 0, -40), and Gap respawns
        // the player as Upadek does.
        K("body Check2", "body Check1", "body Gap");
        Assert.Equal(new Vector3(0, 0, -40), Gracz.Position);
    }

    [Fact]
    public void HudPokazujeFpsIPaski()
    {
        K("press T");
        Czekaj(1);
        Assert.Equal("60", Poziom.GetNode<Label>("FpsDisplay").Text);
        var wrog = Wrogowie[0];
        Assert.False(wrog.PasekHP.Visible);
        // Two clicks and two hits make the enemy's bar visible, left at 1.
        Klik();
        Klik();
        Trafienie(wrog);
        Trafienie(wrog);
        Assert.True(wrog.PasekHP.Visible);
        Assert.Equal(1, wrog.PasekHP.PasekHP.Value);
        var pasek = Poziom.GetNode<BossHpBar>("BossHpBar");
        // Entering WejscieDoBossa shows the boss bar at 40 of 40, and one Hitbox contact lowers it
        // to 39.
        K("body WejscieDoBossa");
        Assert.True(pasek.Visible);
        Assert.Equal((40, 40), (pasek.Value, pasek.MaxValue));
        K("area Boss/Hitbox");
        Assert.Equal(39, pasek.Value);
    }

    [Fact]
    public void WrogGoniAtakujeIGinie()
    {
        K("press T");
        var wrog = Poziom.GetNode<Wrog>("Spawn1/Wrog");
        // This is the enemy's distance from the origin, where the player stands. It is 6 less
        // after 1 s, so the chase covers 6 units per second straight toward the player.
        var odleglosc = wrog.GlobalPosition.Length();
        Czekaj(1);
        Assert.Equal(odleglosc - 6, wrog.GlobalPosition.Length(), 2);
        // Basis.Z matches the direction away from the origin, so the enemy's -Z, Godot's forward
        // axis, faces the player.
        Assert.True((wrog.GlobalPosition.Normalized() - wrog.GlobalTransform.Basis.Z).Length() < 1e-4);
        // Inside the attack area the enemy stays in place for at least 0.5 s and is back in
        // "Chase" by 0.9 s.
        K("area Spawn1/Wrog/ObszarAtaku");
        var pozycja = wrog.GlobalPosition;
        Czekaj(0.5);
        Assert.Equal(pozycja, wrog.GlobalPosition);
        Czekaj(0.4);
        Assert.Equal("Chase", wrog.Animacje.CurrentAnimation);
        // The hurtbox hit costs the player 15 HP, from 100 to 85.
        K("area Spawn1/Wrog/Hurtbox");
        Assert.Equal(85, Gracz.Hp);
        Czekaj(0.5);
        // After a parry, two hurtbox hits in one instant leave the player at 100 HP.
        Klik();
        Klik("Mouse2");
        K("area Spawn1/Wrog/Hurtbox", "area Spawn1/Wrog/Hurtbox");
        Assert.Equal(100, Gracz.Hp);
        Czekaj(0.8);
        // One click and one hit bring the enemy to 0 HP. It leaves the group, its bones start
        // simulating, and SpineDown gets a nonzero velocity.
        Klik();
        Trafienie(wrog);
        Assert.Equal(0, wrog.HP);
        Assert.False(wrog.IsInGroup("Wrog"));
        Assert.True(wrog.GetNode<PhysicalBone3D>("Szkielet/Physical Bone SpineUp").IsSimulatingPhysics());
        Assert.NotEqual(Vector3.Zero, wrog.GetNode<PhysicalBone3D>("Szkielet/Physical Bone SpineDown").LinearVelocity);
        pozycja = wrog.GlobalPosition;
        // The body then holds still; by 2.9 s its collision is off and its hurtbox no longer costs
        // HP, and by 3.1 s it is out of the tree.
        Czekaj(2.9);
        Assert.True(wrog.GetNode<CollisionShape3D>("Kolizja").Disabled);
        Assert.Equal(pozycja, wrog.GlobalPosition);
        K("area Spawn1/Wrog/Hurtbox");
        Assert.Equal(100, Gracz.Hp);
        Czekaj(0.2);
        Assert.False(wrog.IsInsideTree());
    }

    [Fact]
    public void KlawiszTSpawnujeWrogow()
    {
        K("press T");
        // T places one enemy under each of Spawn1, Spawn2 and Spawn3, each at its marker's global
        // position.
        Assert.Equal(new[] { "Spawn1", "Spawn2", "Spawn3" }, Wrogowie.Select(w => (string)w.GetParent().Name));
        Assert.All(Wrogowie, w => Assert.Equal(((Node3D)w.GetParent()).GlobalPosition, w.GlobalPosition));
    }

    [Fact]
    public void PulapkaIFaleWrogow()
    {
        // The first entry to the trap lights Swiatlo1 and hides WeaponLight; a second entry 0.5 s
        // later leaves the door shape enabled.
        Klik();
        K("body Pulapka");
        Assert.True(Swieci(1));
        Assert.False(Poziom.GetNode<OmniLight3D>("Pulapka/WeaponLight").Visible);
        Czekaj(0.5);
        K("body Pulapka");
        Assert.False(Poziom.GetNode<CollisionShape3D>("Drzwi/Ksztalt").Disabled);
        Czekaj(1);
        // One second later two enemies are live. After each kill a single one remains or replaces
        // it, and once all are dead the door shape is disabled and Swiatlo1 is white again.
        var fala = Wrogowie;
        Assert.Equal(2, fala.Count);
        Zabij(fala[0]);
        Czekaj(1.5);
        Assert.Single(Wrogowie);
        Zabij(fala[1]);
        Czekaj(1);
        Zabij(Assert.Single(Wrogowie));
        Czekaj(1);
        Assert.Single(Wrogowie);
        Czekaj(0.5);
        Wrogowie.ForEach(Zabij);
        Assert.True(Poziom.GetNode<CollisionShape3D>("Drzwi/Ksztalt").Disabled);
        Assert.Equal(new Color(1, 1, 1), Poziom.GetNode<Swiatlo>("Swiatlo1").LightColor);
    }

    [Fact]
    public void AktywacjaArenyZapalaSwiatlaIBudziBossa()
    {
        // Swiatlo2 lights between 0.95 and 1.05 s, Swiatlo3 and Swiatlo4 by 2.05 s. The boss stays
        // at z ≤ -120 until 2.05 s and has moved past it by 3.15 s.
        K("body AktywacjaAreny");
        Czekaj(0.95);
        Assert.False(Swieci(2));
        Czekaj(0.1);
        Assert.Equal((true, false), (Swieci(2), Swieci(3)));
        Czekaj(1);
        Assert.Equal((true, true, false), (Swieci(3), Swieci(4), Boss.Position.Z > -120));
        Czekaj(1.1);
        Assert.True(Boss.Position.Z > -120);
        // A second entry to AktywacjaAreny is refused with a reply that starts with "nie
        // rozumiem".
        Assert.StartsWith("nie rozumiem", g.Wykonaj("body AktywacjaAreny"));
    }

    [Fact]
    public void WalkaZBossem()
    {
        K("body WejscieDoBossa");
        Czekaj(0.9);
        // Entering WejscieDoBossa brings the boss to z = -117.3 within 0.9 s, and the kick zone
        // keeps it there while "Kopniak" plays.
        Assert.Equal(-117.3, Boss.Position.Z, 2);
        K("body Boss/StrefaKopniaka");
        Czekaj(0.9);
        Assert.Equal(("Kopniak", -117.3), (Boss.Animacje.CurrentAnimation, Math.Round(Boss.Position.Z, 2)));
        K("area Boss/LowerHurtbox");
        // The kick costs 30 HP and pushes the player toward +Z.
        Assert.Equal(70, Gracz.Hp);
        Assert.True(Gracz.Velocity.Z > 0);
        Klik();
        Klik("Mouse2");
        K("area Boss/UpperHurtbox");
        // A parry followed by the upper hurtbox stuns the boss, and one attack 0.8 s later takes
        // the boss's HP to 38.
        Assert.Equal("Stunned", Boss.Animacje.CurrentAnimation);
        Czekaj(0.8);
        Klik();
        K("area Boss/Hitbox");
        Assert.Equal(38, Boss.HP);
        Czekaj(1.6);
        Assert.True(Boss.Position.Z > -117.2);
        // This waits in 0.1 s steps, at most 600 of them (60 s), for "Charge" to start.
        for (var i = 0; i < 600 && Boss.Animacje.CurrentAnimation != "Charge"; i++) Czekaj(0.1);
        var z = Boss.Position.Z;
        // At the start of the charge the boss holds still for 0.9 s, then moves at speed 20; the
        // kick zone slows it to 3 within 1 s.
        Czekaj(0.9);
        Assert.Equal(z, Boss.Position.Z);
        Czekaj(0.2);
        Assert.Equal(20, Boss.Velocity.Length(), 2);
        K("body Boss/StrefaKopniaka");
        Czekaj(1);
        Assert.Equal(3, Boss.Velocity.Length(), 2);
        var boss = Boss;
        // The loop attacks every 0.5 s until the boss leaves the tree, and after that the boss bar
        // is hidden.
        while (boss.IsInsideTree())
        {
            Klik();
            K("area Boss/Hitbox");
            Czekaj(0.5);
        }
        Assert.False(Poziom.GetNode<BossHpBar>("BossHpBar").Visible);
    }
}
