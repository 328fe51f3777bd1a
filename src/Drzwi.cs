/*
 * Opens or closes a passage by toggling its collision shape through a deferred call.
 */
using Godot;

public partial class Drzwi : StaticBody3D
{
	public void Otworz(){
		GetNode<CollisionShape3D>("Ksztalt").SetDeferred("disabled", true);
	}
	public void Zamknij(){
		GetNode<CollisionShape3D>("Ksztalt").SetDeferred("disabled", false);
	}
}
