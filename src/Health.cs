/*
 * Fills a progress bar with hit points, setting the maximum first so the value is not clamped to
 * the old one.
 */
using Godot;

public partial class Health : TextureProgressBar
{
    public void Aktualizacja(int HP, int MaxHP)
    {
        MaxValue = MaxHP;
        Value = HP;
    }
}
