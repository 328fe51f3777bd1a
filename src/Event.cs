using Godot;
using System;

public partial class Event : Area3D
{
    public override void _Ready()
    {
        BodyEntered += Wydarzenie;
    }
    public void Wydarzenie(Node3D body){
        // Disabled (deferred, as no shape changes inside a physics signal) so further bodies cannot
        // restart the trap sequence.
        GetNode<CollisionShape3D>("Ksztalt").SetDeferred("disabled", true);
        InicjacjaPulapki();
    }
    public async void InicjacjaPulapki(){
        GetTree().CallGroup("Swiatlo1", "On");
        GetTree().CallGroup("Drzwi1", "Zamknij");
        GetNode<OmniLight3D>("WeaponLight").Visible = false;
        // Enemies start one second after the doors close and lights come on.
        await ToSignal(GetTree().CreateTimer(1f), SceneTreeTimer.SignalName.Timeout);
        // The group lets other code find the active wave manager until it finishes.
        GetNode<FaleWrogow1>("FaleWrogow").AddToGroup("FaleWrogow");
        GetNode<FaleWrogow1>("FaleWrogow").InicjacjaFali();
    }
}
