/*
 * When any body enters, makes the child marker Checkpoint1 the only current checkpoint.
 */
using Godot;
public partial class CheckArea : Area3D
{
   
    public override void _Ready()
    {
        BodyEntered += Checkpoint;
    }

    public void Checkpoint(Node3D body){
        GetTree().GetFirstNodeInGroup("Checkpoint").RemoveFromGroup("Checkpoint");
        GetNode<Marker3D>("Checkpoint1").AddToGroup("Checkpoint");
        // Deferred disabling makes this trigger fire once.
        GetNode<CollisionShape3D>("Ksztalt").SetDeferred("disabled", true);
    }
}
