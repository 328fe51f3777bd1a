/*
 * A light switched on, off or turned white through group calls.
 */
using Godot;

public partial class Swiatlo : OmniLight3D
{
	public void On(){
		Visible = true;
	}
	public void Off(){
		Visible = false;
	}
	public void Zmiana(){
		LightColor = Colors.White;
	}
}
