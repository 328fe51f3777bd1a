/*
 * A boss enemy that waits until Aktywacja enables physics processing and starts the SNA timer.
 * Each physics frame it turns to face Gracz and steers along a navigation path toward them. SNA
 * timeouts may start a "Charge" wind-up followed by an "Atak" dash, and bodies entering
 * StrefaKopniaka start a "Kopniak". KoniecAnimacji clears the flags, restores Speed and restarts
 * SNA as each animation ends. Hurtbox overlaps damage Gracz or are parried, and a parried upper
 * hit stuns the boss. Hitbox overlaps while Gracz.Atakuje cost HP and start IFrames, during which
 * MOD blocks further damage.
 */
using Godot;
using System;

public partial class Boss : CharacterBody3D
{
    public int HP = 40;
    public int MaxHP = 40;
    public int DMG = 30;
    public float Speed = 3;
    public bool SzykujeSzarze = false;
    public bool Szarzuje = false;
    public bool Kopie = false;
    public bool MOD = true;
    public bool Stunned = false;
    public Gracz Gracz;
    public NavigationAgent3D Nawigacja;
    public AnimationPlayer Animacje;
    public Area3D Hitbox;
    public Area3D GornyHurtbox;
    public Area3D DolnyHurtbox;
    public Area3D StrefaKopniaka;
    public Timer SNA;
    public Timer IFrames;
    public override void _Ready()
	{
        // Stays off until Aktywacja, so the boss neither moves nor turns before the fight starts.
        SetPhysicsProcess(false);
        Gracz = (Gracz)GetTree().GetFirstNodeInGroup("Gracz");
        Nawigacja = GetNode<NavigationAgent3D>("Nawigacja");
        Animacje = GetNode<AnimationPlayer>("Animacje");
        Animacje.AnimationFinished += KoniecAnimacji;
        Hitbox = GetNode<Area3D>("Hitbox");
        Hitbox.AreaEntered += OtrzymywanieObrazen;
        GornyHurtbox = GetNode<Area3D>("UpperHurtbox");
        GornyHurtbox.AreaEntered += AtakGorny;
        DolnyHurtbox = GetNode<Area3D>("LowerHurtbox");
        DolnyHurtbox.AreaEntered += AtakDolny;
        StrefaKopniaka = GetNode<Area3D>("StrefaKopniaka");
        StrefaKopniaka.BodyEntered += InicjacjaKopa;
        SNA = GetNode<Timer>("Timery/SzansaNaAtak");
        SNA.Timeout += SzansaNaAtak;
        IFrames = GetNode<Timer>("Timery/IFrames");
        IFrames.Timeout += KoniecIFrames;
    }
    public override void _PhysicsProcess(double delta)
    {
        Patrz();
        Nawigowanie();
        // Velocity is still set in Nawigowanie but only applied here, so while winding up, kicking
        // or stunned the boss stands still yet keeps turning.
        if (!Kopie && !SzykujeSzarze && !Stunned)
        {
            MoveAndSlide();
        }
    }
    public void Patrz()
    {
        var target = Gracz.GlobalPosition;
        // Levelling the target's Y with the boss keeps LookAt turning around the vertical axis
        // only.
        target.Y = GlobalTransform.Origin.Y;
        LookAt(target,Vector3.Up);
    }
    public void Aktywacja()
    {
        SetPhysicsProcess(true);
        SNA.Start();
        GetTree().CallGroup("BossBar","Pokaz");
        GetTree().CallGroup("BossBar", "Update", HP, MaxHP);
    }
    public void Nawigowanie()
    {
        if (!Szarzuje)
        {
            if (!Kopie && !Stunned)
            {
                var VelocityDir = Velocity;
                // The target is refreshed every frame, so the path follows the player as they
                // move.
                Nawigacja.TargetPosition = Gracz.GlobalTransform.Origin;
                var nextpoint = Nawigacja.GetNextPathPosition();
                VelocityDir = (nextpoint - GlobalTransform.Origin).Normalized() * Speed;
                Velocity = VelocityDir;
                Animacje.Play("Chase");
            }
        }
    }
    public void SzansaNaAtak()
    {
        // The expression yields 1 to 4, and only 4 starts a charge; for example Randi() = 7 gives
        // 7 % 4 + 1 = 4.
        uint szansaNaAtak = GD.Randi() % 4 + 1;
        if (szansaNaAtak == 4)
        {
            Animacje.Play("Charge");
            Szarzuje = true;
            SzykujeSzarze = true;
            // Szarzuje makes Nawigowanie stop overwriting Velocity, and SzykujeSzarze stops
            // MoveAndSlide during the wind-up.
            Speed = 0;
        }
        else
        {
            // A failed roll rearms the timer for another try.
            SNA.Start();
        }
    }
    /// <summary>
    /// Sets Velocity once toward the next path point. Because Nawigowanie skips while Szarzuje,
    /// this direction stays fixed for the whole "Atak" dash.
    /// </summary>
    public void Szarza()
    {
        var VelocityDir = Velocity;
        Nawigacja.TargetPosition = Gracz.GlobalTransform.Origin;
        var nextpoint = Nawigacja.GetNextPathPosition();
        VelocityDir = (nextpoint - GlobalTransform.Origin).Normalized() * Speed;
        Velocity = VelocityDir;
    }
    public void InicjacjaKopa(Node3D body)
    {
        // No kick while charging or stunned: it would cut their animations, and so their ends, short.
        if (Szarzuje || Stunned) return;
        Animacje.Play("Kopniak");
        Kopie = true;
        // Stops the attack roll so a charge cannot begin mid-kick. KoniecAnimacji restarts it.
        SNA.Stop();
        Speed = 0;
    }
    public void KoniecAnimacji(StringName AnimName)
    {
        switch ((string)AnimName)
        {
            case "Charge":
                Animacje.Play("Atak");
                // Speed must be 20 before Szarza runs, because Szarza scales the fixed dash
                // velocity by it.
                Speed = 20;
                SzykujeSzarze = false;
                Szarza();
                break;
            case "Atak":
                Szarzuje = false;
                Speed = 3;
                SNA.Start();
                break;
            case "Kopniak":
                Kopie = false;
                SNA.Start();
                Speed = 3;
                break;
            case "Stunned":
                Stunned = false;
                Speed = 3;
                SNA.Start();
                break;
        }
    }
    /// <summary>
    /// The lower hurtbox deals DMG with a small knockback, or routes the hit through Parowanie with
    /// double knockback when Gracz parries.
    /// </summary>
    public void AtakDolny(Area3D Area)
    {
        if (!Gracz.Paruje)
        {
            Gracz.OtrzymywanieObrazen(DMG);
            Gracz.Knockback(GlobalPosition.DirectionTo(Gracz.GlobalPosition), new Vector3(50, 10, 50));
        }
        else
        {
            Gracz.Parowanie(DMG);
            Gracz.Knockback(GlobalPosition.DirectionTo(Gracz.GlobalPosition), new Vector3(100, 20, 100));
        }
    }
    public void AtakGorny(Area3D Area)
    {
        if (!Gracz.Paruje)
        {
            // An unparried overhead blow deals double damage, 60 with DMG at 30.
            Gracz.OtrzymywanieObrazen(DMG*2);
            Gracz.Knockback(GlobalPosition.DirectionTo(Gracz.GlobalPosition), new Vector3(100, 1, 100));
        }
        else
        {
            Gracz.Parowanie(DMG*2);
            // A parried overhead blow ends any charge or kick and freezes the boss until the
            // "Stunned" animation finishes, doubling damage taken meanwhile.
            Stunned = true;
            Szarzuje = false;
            SzykujeSzarze = false;
            Kopie = false;
            Speed = 0;
            SNA.Stop();
            Animacje.Play("Stunned");
        }
    }
    public void OtrzymywanieObrazen(Area3D Area)
    {
        // MOD is false while IFrames runs, so repeated overlaps in that window are ignored.
        if (MOD && Gracz.Atakuje)
        {
            if (Stunned)
            {
                // With Gracz.DMG at 10, a stunned hit takes 20 of the 40 HP.
                HP -= Gracz.DMG*2;
            }
            else
            {
                HP -= Gracz.DMG;
            }
            if (HP <= 0)
            {
                GetTree().CallGroup("BossBar", "Schowaj");
                // QueueFree defers removal, so the Update below still runs and sends the
                // non-positive HP.
                QueueFree();
            }
            GetTree().CallGroup("BossBar", "Update", HP, MaxHP);
            MOD = false;
            IFrames.Start();
        }
    }
    public void KoniecIFrames()
    {
        // Runs on the IFrames timeout and re-enables damage.
        MOD = true;
    }
}
