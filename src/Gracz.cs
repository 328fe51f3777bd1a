/*
 * A first-person player controller for Godot. Each physics tick applies gravity, jumping and
 * camera-relative walking, and picks the walk or idle animation unless an attack or block is
 * playing. Unhandled input starts dashes, blocks and attacks, captures or frees the mouse, and
 * turns the view. A dash runs on two chained timers: the dash timer ends the speed boost, then the
 * cooldown timer allows dashing again. Damage is taken only while MDO is true, and the IFrames
 * timer sets it back to true.
 */
using Godot;
using System;

public partial class Gracz : CharacterBody3D
{
	public float Speed = 5.0f;

	public float JumpVelocity = 4.5f;

	public int DMG = 1;

	public int Hp = 100;

	public int HpMax = 100;

	public bool MozeDashowac = true;

    public bool Dashuje = false;

    public bool ZdashowalPowietrznie = false;

    public bool Atakuje = false;

    public bool Paruje = false;

    /// <summary>
    /// Gate for OtrzymywanieObrazen. It is cleared after a hit or a parry and set again by
    /// KoniecIF.
    /// </summary>
    public bool MDO = true;

    public HpBar HpBar;

    public Node3D Kark;

    public Camera3D Kamera;

    public Camera3D Viewmodel;

    public AnimationPlayer Animacje;

    public Timer DD;

    public Timer CDDasha;

    public Timer IFrames;


	public override void _Ready()
	{
        HpBar = GetNode<HpBar>("HpBar");
        Kark = GetNode<Node3D>("Kark");
        Kamera = GetNode<Camera3D>("Kark/Kamera");
        Viewmodel = GetNode<Camera3D>("Viewmodel/X/ViewmodelKamera");
        Animacje = GetNode<AnimationPlayer>("Animacje");
        // Clearing Atakuje and Paruje depends on this handler; without it the player stays locked
        // in attack or block.
        Animacje.AnimationFinished += KoniecAnimacji;
		DD = GetNode<Timer>("Timery/DlugoscDasha");
        DD.Timeout += KoniecDasha;
        CDDasha = GetNode<Timer>("Timery/CooldownDasha");
        CDDasha.Timeout += KoniecCDDasha;
        IFrames = GetNode<Timer>("Timery/IFrames");
        IFrames.Timeout += KoniecIF;
	}

	public override void _PhysicsProcess(double delta)
	{
		Vector3 velocity = Velocity;

		// Add the gravity.
		if (!IsOnFloor())
			velocity += GetGravity() * (float)delta;
        else
        {
            // Landing restores the base speed. This covers a dash that ended in the air and left
            // Speed above 5.
            if(Dashuje == false)
				Speed = 5.0f;
        }
            
		// Handle Jump.
		if (Input.IsActionJustPressed("Skok") && IsOnFloor())
			velocity.Y = JumpVelocity;

		// Get the input direction and handle the movement/deceleration.
		Vector2 inputDir = Input.GetVector("Lewo", "Prawo", "Przod", "Tyl");
		Vector3 direction = (Kark.GlobalTransform.Basis * new Vector3(inputDir.X, 0, inputDir.Y)).Normalized();
		if (direction != Vector3.Zero)
		{
			if(Atakuje == false && Paruje == false)
			Animacje.Play("Chodzenie");
			velocity.X = direction.X * Speed;
			velocity.Z = direction.Z * Speed;
		}
		else
		{
			if(Atakuje == false && Paruje == false)
			Animacje.Play("Idle");
			// The step equals Speed, so horizontal velocity usually drops to zero in one tick,
			// e.g. 3 moves to 0 with Speed 5.
			velocity.X = Mathf.MoveToward(Velocity.X, 0, Speed);
			velocity.Z = Mathf.MoveToward(Velocity.Z, 0, Speed);
		}

		Velocity = velocity;
		MoveAndSlide();
    }

    public override void _Process(double delta)
    {
        Viewmodel.GlobalTransform = Kamera.GlobalTransform;
    }

    public override void _UnhandledInput(InputEvent @event)
    {
        if (@event.IsActionPressed("Dash") && MozeDashowac == true)
        {
			MozeDashowac = false;
			Dashuje = true;
			DD.Start();
            Speed *= 5;
			// Collision layer 3 stays ignored through the dash and its cooldown, until
			// KoniecCDDasha.
			SetCollisionMaskValue(3, false);
            if (IsOnFloor())
                ZdashowalPowietrznie = false;
            else
                ZdashowalPowietrznie = true;
        }
        if (@event.IsActionPressed("Blok") && Atakuje == false)
        {
            Animacje.Play("Blok");
			Paruje = true;
        }
        if(@event.IsActionPressed("Atak") && Atakuje == false && Paruje == false && Input.MouseMode == Input.MouseModeEnum.Captured)
        {
            Atakuje = true;
            Animacje.Play("Atak");
        }
        if (@event is InputEventMouseButton)
        {
            Input.MouseMode = Input.MouseModeEnum.Captured;
        }
        if (@event.IsActionPressed("ui_cancel"))
        {
            Input.MouseMode = Input.MouseModeEnum.Visible;
        }
        if (Input.MouseMode == Input.MouseModeEnum.Captured && @event is InputEventMouseMotion)
        {
            // Mouse look turns 0.01 radians per pixel, so 100 pixels gives 1 radian. The yaw turns
            // Kark and the pitch turns Kamera.
            Kark.RotateY(-((InputEventMouseMotion)@event).Relative.X * .01f);
            Kamera.RotateX(-((InputEventMouseMotion)@event).Relative.Y * .01f);
            // Pitch is clamped to between -90 and 90 degrees so the view cannot flip over.
            Kamera.Rotation = new Vector3(Mathf.Clamp(Kamera.Rotation.X, Mathf.DegToRad(-90), Mathf.DegToRad(90)), Kamera.Rotation.Y, Kamera.Rotation.Z);
        }
    }

	

    public void OtrzymywanieObrazen(int OB)
    {
        if(OB > 0 && MDO == true)
        {
			Hp = Hp-OB;
			if(Hp <= 0)
			{
				// The reload is deferred until the current callback finishes. The return skips the
				// HpBar update and the invulnerability start.
				GetTree().CallDeferred("reload_current_scene");
				return;
			}

            HpBar.Update();
            MDO = false;
			IFrames.Start();
        }
    }

    public void KoniecAnimacji(StringName anim_name)
    {
		if(anim_name == "Atak")
			Atakuje = false;
        if (anim_name == "Blok")
            Paruje = false;
    }

    public void KoniecDasha()
    {
		if(IsOnFloor() || ZdashowalPowietrznie == true)
			Speed /= 5;
		else if(ZdashowalPowietrznie == false)
			Speed /= 2.5f;
		Dashuje = false;
		CDDasha.Start();
    }
	
	public void KoniecCDDasha()
	{
		MozeDashowac = true;
        SetCollisionMaskValue(3, true);
	}

    public void KoniecIF()
    {
        MDO = true;
    }
    public void Flash(bool ONF)
    {
        GetNode<Sprite2D>("Flash").Visible = ONF;
    }

    public void Respawn()
    {
        // The spawn is the first node in the Checkpoint group, and it must be a Marker3D for the
        // cast.
        var spawnpoint = (Marker3D)GetTree().GetFirstNodeInGroup("Checkpoint");
        Position = spawnpoint.GlobalPosition;
    }

    public async void FreezeFrame(float duration)
    {
        Flash(true);
        Engine.TimeScale = 0;
        // The timer arguments set ignore_time_scale to true, so it still counts down while
        // TimeScale is 0.
        await ToSignal(GetTree().CreateTimer(duration, true, false, true), SceneTreeTimer.SignalName.Timeout);
        Engine.TimeScale = 1;
        Flash(false);
    }

    public void Parowanie(int DostanyDMG)
    {
        // A parry heals by the incoming damage, capped at HpMax, e.g. 95 plus 10 gives 100. It
        // also starts invulnerability.
        Hp += DostanyDMG;
		if(Hp > HpMax)
			Hp = HpMax;
		HpBar.Update();
        IFrames.Start();
        MDO = false;
        FreezeFrame(.25f);
    }

    public void Knockback(Vector3 KierunekWroga, Vector3 Mnoznik)
    {
        // The multiplication is component-wise, so Mnoznik scales each axis of the push
        // separately.
        Velocity += KierunekWroga * Mnoznik;
    }
}
