/*
 * Shows the player's current and maximum HP on a progress bar and its label.
 */
using Godot;

public partial class HpBar : TextureProgressBar
{
    public Gracz Gracz;
    public Label Text;
    public override void _Ready()
    {
        // The first node in the Gracz group is taken as the player.
        Gracz = (Gracz)GetTree().GetFirstNodeInGroup("Gracz");
        Text = GetNode<Label>("Text");
        Update();
    }
    /// <summary>
    /// Runs once at ready, so HP changes appear only when this is called again.
    /// </summary>
    public void Update()
    {
        MaxValue = Gracz.HpMax;
        Value = Gracz.Hp;
        Text.Text = Value.ToString();
    }
}
