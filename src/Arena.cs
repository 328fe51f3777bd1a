/*
 * Switches on the Swiatlo2, Swiatlo3 and Swiatlo4 light groups one after another at timed gaps,
 * then calls Aktywacja on the Boss group.
 */
using Godot;
using System;

public partial class Arena : Area3D
{
	public override void _Ready()
	{
		BodyEntered += Aktywacja;
	}

	/// <summary>
	/// Each body that enters starts its own run of this sequence.
	/// </summary>
	public async void Aktywacja(Node3D body)
	{
		await ToSignal(GetTree().CreateTimer(1), "timeout");
		GetTree().CallGroup("Swiatlo2", "On");
		await ToSignal(GetTree().CreateTimer(0.5), "timeout");
		GetTree().CallGroup("Swiatlo3", "On");
		await ToSignal(GetTree().CreateTimer(0.5), "timeout");
		GetTree().CallGroup("Swiatlo4", "On");
		await ToSignal(GetTree().CreateTimer(1), "timeout");
		GetTree().CallGroup("Boss", "Aktywacja");
	}
}
