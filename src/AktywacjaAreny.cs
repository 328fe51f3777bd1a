/*
 * Calls Aktywacja on group "Arena" with the first entering body, then frees itself so it fires
 * once.
 */
using Godot;

public partial class AktywacjaAreny : Area3D
{
	public override void _Ready()
	{
		BodyEntered += Wydarzenie;
	}
	public void Wydarzenie(Node3D body)
	{
		GetTree().CallGroup("Arena", "Aktywacja", body);
		QueueFree();
	}
}
