using Godot;

public partial class Check : Area3D
{	
	public bool Aktywny = true;

	// Called when the node enters the scene tree for the first time.
	public override void _Ready()
	{
		BodyEntered += Sprawdz;
	}
	public void Sprawdz(Node3D body)
	{
		// Only the first body entering advances the checkpoint; any body counts, not just the
		// player.
		if (Aktywny == true)
		{	
			GetTree().CallGroup("KontrolaCheckpointowa", "Kontrola");
		};
		Aktywny = false;
	}
}
