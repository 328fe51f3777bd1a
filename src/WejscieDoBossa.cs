using Godot;

public partial class WejscieDoBossa : Area3D
{
	// Called when the node enters the scene tree for the first time.
	public override void _Ready()
	{
		BodyEntered += Inicjacja;
	}
	/// <summary>
	/// Fires on every entry, so the boss may be activated repeatedly.
	/// </summary>
	public void Inicjacja(Node3D body)
	{
		GetTree().CallGroup("Boss", "Aktywacja");
	}
}
