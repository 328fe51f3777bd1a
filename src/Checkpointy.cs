using Godot;

public partial class Checkpointy : Node
{
	public int Numer = 1;

	public void Kontrola()
	{
		// Order matters: take group "Checkpoint" (which Gracz.Respawn reads) off the old marker first,
		// then give it to the marker of group "Checkpoint"+Numer, starting at Checkpoint1.
		GetTree().GetFirstNodeInGroup("Checkpoint").RemoveFromGroup("Checkpoint");
		GetTree().GetFirstNodeInGroup("Checkpoint" + Numer).AddToGroup("Checkpoint", false);
		Numer = Numer + 1;
	}
}
