/*
 * Runs enemy waves: InicjacjaFali spawns the wave picked by JakaFala and NrFali, then sets FZ;
 * once no Wrog remain and FZ is set, Sprawdzenie starts the next wave a second later, or after
 * wave three recolours lights and opens doors.
 */
using Godot;
using System;

public partial class FaleWrogow1 : Node
{
	[Export]
	public int JakaFala;
	public int IW;
	public bool FZ = false;
	public int NrFali = 1;

	public async void Sprawdzenie(){
		if(GetTree().GetNodeCountInGroup("Wrog") == 0){
			if(FZ == true && NrFali != 3){
				// Cleared before the wait so repeated checks cannot advance twice.
				FZ = false;
				await ToSignal(GetTree().CreateTimer(1f), SceneTreeTimer.SignalName.Timeout);
				NrFali += 1;
				InicjacjaFali();
			}
			else if(FZ == true && NrFali == 3){
				GetTree().CallGroup("Swiatlo1", "Zmiana");
				GetTree().CallGroup("Drzwi1", "Otworz");
				RemoveFromGroup("FaleWrogow");
			}
		}
	}
	public async void InicjacjaFali(){
		switch(JakaFala){
			case 1:
				switch(NrFali){
					case 1:
						GetTree().CallGroup("Spawn1-1", "SpawnWroga");
						break;
					case 2:
						GetTree().CallGroup("Spawn1-2", "SpawnWroga");
						break;
					case 3:
						GetTree().CallGroup("Spawn1-2", "SpawnWroga");
						await ToSignal(GetTree().CreateTimer(0.5), SceneTreeTimer.SignalName.Timeout);
						GetTree().CallGroup("Spawn1-2", "SpawnWroga");
						break;
				}
				break;
		}
		FZ = true;
	}
}
