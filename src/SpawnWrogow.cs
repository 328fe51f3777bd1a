/*
 * Spawns an enemy as a child of this marker whenever the TEST action is pressed in input that no
 * other node handled.
 */
using Godot;

public partial class SpawnWrogow : Marker3D
{
    public void SpawnWroga()
    {
        var NowyWrog = ResourceLoader.Load<PackedScene>("res://Sceny/Postacie/Wrog.tscn");
        var NowyWrogInstance = NowyWrog.Instantiate();
        // Enemies spawned here can be found through the Wrog group.
        NowyWrogInstance.AddToGroup("Wrog");
        AddChild(NowyWrogInstance);
    }

    public override void _UnhandledKeyInput(InputEvent @event)
    {
        if (@event.IsActionPressed("TEST"))
        {
            SpawnWroga();
        }
    }
}
