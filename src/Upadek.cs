/*
 * Any body entering this area makes the first node in group "Gracz" respawn.
 */
using Godot;

public partial class Upadek : Area3D
{
	public override void _Ready()
	{
		BodyEntered += Reset;
	}
	public void Reset(Node3D body)
	{	
		(GetTree().GetFirstNodeInGroup("Gracz") as Gracz).Respawn();
	}
}
