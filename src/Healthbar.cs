/*
 * Displays a 2D HP bar, drawn inside a child SubViewport, as this 3D sprite's texture and passes
 * updates through to it.
 */
using Godot;

public partial class Healthbar : Sprite3D
{
    public SubViewport Pasek;
    public Health PasekHP;

    public override void _Ready()
    {
        Pasek = GetNode<SubViewport>("Pasek");
        // The viewport texture follows later redraws of the bar.
        Texture = Pasek.GetTexture();
        PasekHP = GetNode<Health>("Pasek/Health");
    }
    
    public void Aktualizacja(int HP, int MaxHP)
    {
        PasekHP.Aktualizacja(HP,MaxHP);
    }
}
