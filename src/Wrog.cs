/*
 * Drives an enemy that chases the first node in group Gracz along a navigation path and turns to
 * face it every physics frame. Hitbox takes damage from the player, ObszarAtaku stops the enemy
 * and plays its attack, and Hurtbox either hurts the player or, on a parry, stuns the enemy. MDO
 * and the IFrames timer limit how often it can be damaged, and the end of each animation restores
 * Speed and Stunned. On death it becomes a ragdoll and is freed when the CzasSmierci timer fires.
 */
using Godot;

public partial class Wrog : CharacterBody3D
{
	public float Speed = 6f;
	public float BaseSpeed = 6f;
	public int HP = 2;
	public int MaxHP = 2;
	public int DMG = 15;
	public bool MDO = true;

	public bool Stunned = false;

	public bool Martwy = false;

	public Gracz Gracz;

	public NavigationAgent3D Nawigacja;
	public Skeleton3D Szkielet;
	public Area3D Hitbox;
	public Area3D ObszarAtaku;
	public Area3D Hurtbox;
	public Healthbar PasekHP;

	public AnimationPlayer Animacje;

	public Timer CS;
	public Timer IFrames;

	public override void _Ready()
	{
		Gracz = (Gracz)GetTree().GetFirstNodeInGroup("Gracz");

		Nawigacja = GetNode<NavigationAgent3D>("Nawigacja");

		Szkielet = GetNode<Skeleton3D>("Szkielet");
		
		Hitbox = GetNode<Area3D>("Hitbox");
		Hitbox.AreaEntered += Zaatakowany; 

		ObszarAtaku = GetNode<Area3D>("ObszarAtaku");
		ObszarAtaku.AreaEntered += Atakuje;

		Hurtbox = GetNode<Area3D>("Hurtbox");
		Hurtbox.AreaEntered += Atak;

		PasekHP = GetNode<Healthbar>("Healthbar");
		PasekHP.Aktualizacja(HP, MaxHP);

		Animacje = GetNode<AnimationPlayer>("Animacje");
		Animacje.AnimationFinished += KoniecAnimacji;
		Animacje.Play("Chase");

		CS = GetNode<Timer>("Timery/CzasSmierci");
		CS.Timeout += ded;

		IFrames = GetNode<Timer>("Timery/IFrames");
		IFrames.Timeout += KoniecIFrames;
	}
	public override void _PhysicsProcess(double delta)
	{
		Vector3 velocity = Velocity;

		Nawigacja.TargetPosition = Gracz.GlobalTransform.Origin;

		// Velocity aims at the next path point and is scaled to Speed, so the enemy stands still
		// while Atakuje holds Speed at 0.
		velocity = (Nawigacja.GetNextPathPosition() - GlobalTransform.Origin).Normalized() * Speed;
		Patrz();
		Velocity = velocity;
		MoveAndSlide();
	}

	public void Umieranie()
	{
		RemoveFromGroup("Wrog");
		GetTree().CallGroup("FaleWrogow","Sprawdzenie");

		Szkielet.PhysicalBonesStartSimulation();

		// The change is deferred because this can run inside a physics signal callback.
		GetNode<CollisionShape3D>("Kolizja").SetDeferred("disabled", true);
		PasekHP.Visible = false;
		DMG = 0;

		SetPhysicsProcess(false);
		Martwy = true;

		PhysicalBone3D SpineDown = GetNode<PhysicalBone3D>("Szkielet/Physical Bone SpineDown");
		PhysicalBone3D SpineUp = GetNode<PhysicalBone3D>("Szkielet/Physical Bone SpineUp");

		Vector3 impulse = new Vector3();

		// A stunned enemy is knocked back twice as hard, 80 instead of 40 along local Z, turned
		// into world space by the basis.
		if(Stunned)
		{
			impulse.Z = 80f;
		} else {
			impulse.Z = 40f;
		}

		SpineDown.ApplyCentralImpulse(Transform.Basis*impulse);
		SpineUp.ApplyCentralImpulse(Transform.Basis*impulse);

		CS.Start();
	}

	public void Zaatakowany(Area3D area)
	{
		Obrazenia();
	}

	public void Obrazenia()
	{
		// Damage lands only on a living enemy while Gracz.Atakuje is set and MDO is true; MDO stays
		// false until the IFrames timer fires, so repeated overlaps within that window deal no damage.
		if(Gracz.Atakuje && MDO && !Martwy)
		{
			if (Stunned)
			{
			// If Gracz.DMG were 1, a stunned enemy with HP 2 would die from a single hit.
			HP -= Gracz.DMG*2;
			} else {
			HP -= Gracz.DMG;
			}
			MDO = false;
			IFrames.Start();

			if (HP <= 0)
		{
			Umieranie();
		} else {
			PasekHP.Aktualizacja(HP, MaxHP);
			if(!PasekHP.Visible)
			{
				PasekHP.Visible = true;
			}
		}
		}
	}

	public void Atakuje(Area3D area)
	{
		if(!Martwy)
		{
			Speed = 0f;
			Animacje.Play("Atak");
		}
	}

	public void Atak(Area3D area)
	{
		// Once parried, further hits are ignored until the Stunned animation ends.
		if(!Stunned)
		{
			if(Gracz.Paruje)
		{
			Animacje.Play("Stunned");
			Gracz.Parowanie(DMG);
			Stunned = true;
		} else {
			Gracz.OtrzymywanieObrazen(DMG);
		}
		}
	}

	public void KoniecAnimacji(StringName anim_name)
	{
		if(anim_name == "Atak")
		{
			Speed = BaseSpeed;

			Animacje.Play("Chase");
		}
		if(anim_name == "Stunned")
		{
			Stunned = false;
			Speed = BaseSpeed;
			Animacje.Play("Chase");
		}
	}

	public void Patrz()
	{
		Vector3 forwardVector = Gracz.GlobalPosition;
		// The target is set to the enemy's own height so LookAt turns it only around the vertical
		// axis.
		forwardVector.Y = GlobalTransform.Origin.Y;

		LookAt(forwardVector);
	}

	public void ded()
	{
		QueueFree();
	}

	public void KoniecIFrames()
	{
		MDO = true;
	}
}
