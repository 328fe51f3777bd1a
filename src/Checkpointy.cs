using Godot;

public partial class Checkpointy : Node
{
	public int Numer = 1;

	public void Kontrola()
	{
		// Order matters: remove the old marker first, then tag group "Checkpoint"+Numer, starting
		// at Checkpoint1.
		GetTree().GetFirstNodeInGroup("AktualnyCheckpoint").RemoveFromGroup("AktualnyCheckpoint");
		GetTree().GetFirstNodeInGroup("Checkpoint" + Numer).AddToGroup("AktualnyCheckpoint", false);
		Numer = Numer + 1;
	}
}
