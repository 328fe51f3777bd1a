/*
 * Shows, hides and fills the boss health bar through calls to the "BossBar" group.
 */
using Godot;

public partial class BossHpBar : TextureProgressBar
{
	public void Pokaz()
	{
		Visible = true;
	}
	public void Schowaj()
	{
		Visible = false;
	}
	public void Update(int value, int maxValue)
	{
		Value = value;
		MaxValue = maxValue;
	}
}
