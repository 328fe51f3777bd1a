using Godot;

public partial class FpsDisplay : Label
{
    // Called every frame. 'delta' is the elapsed time since the previous frame.
    public override void _Process(double delta)
    {
        // Engine's FPS figure is averaged, so the label lags sudden frame-time changes.
        Text = Engine.GetFramesPerSecond().ToString();
    }
}
