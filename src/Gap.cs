/*
 * Respawns the player found in group Gracz whenever any body enters this area.
 */
using Godot;

public partial class Gap : Area3D
{
	public Gracz Gracz;
	public Marker3D Spawn;
	public override void _Ready()
	{
		Gracz = (Gracz)GetTree().GetFirstNodeInGroup("Gracz");
		BodyEntered += Upadek;
	}
	public void Upadek(Node3D body){
		Gracz.Respawn();
	}
}
