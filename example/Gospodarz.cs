// The host's part: starts the game on the engine stand-in, reads the commands of the keyboard, mouse and
// physics from standard input and prints what the screen shows after each 'wait'.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Godot;

public class Gospodarz
{
    /// <summary>
    /// Seconds per simulated frame; a wait is turned into whole frames of this length, so 'wait
    /// 0.5' runs 0.5 / (1/60) = 30 frames.
    /// </summary>
    public const double Klatka = 1.0 / 60;
    public readonly SceneTree Drzewo = new();
    /// <summary>
    /// Simulated seconds since start, raised by Klatka after each stepped frame and printed by Stan
    /// as t=.
    /// </summary>
    public double Czas;

    public Gospodarz() => Sceny.Zaladuj(Drzewo);

    public Node Poziom => Drzewo.CurrentScene;
    /// <summary>
    /// Looked up on each use rather than stored, so it still finds the player after the level has
    /// been built again; a missing node throws KeyNotFoundException.
    /// </summary>
    public Gracz Gracz => Poziom.GetNode<Gracz>("Gracz");

    public static void Main()
    {
        var gospodarz = new Gospodarz();
        // Runs until standard input ends; only commands that return text print a line, so press,
        // release, mouse, body and area print nothing when they succeed.
        for (string linia; (linia = Console.ReadLine()) != null;)
            if (gospodarz.Wykonaj(linia) is string wynik) Console.WriteLine(wynik);
    }

    public string Wykonaj(string linia)
    {
        // At most two parts, the command and the rest: 'mouse 3 -2' gives 'mouse' and '3 -2'; a
        // blank line gives no parts, and the null case below ignores it.
        var slowa = linia.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var reszta = slowa.Length > 1 ? slowa[1] : "";
        // Bad numbers, unknown keys, missing nodes, wrong node types and too few coordinates
        // become a 'nie rozumiem' reply instead of ending the loop; other exceptions are not
        // caught.
        try
        {
            switch (slowa.FirstOrDefault())
            {
                case null: return null;
                case "press" or "release":
                    Input.ParseInputEvent(Zdarzenie(reszta, slowa[0] == "press"));
                    return null;
                case "mouse":
                    var xy = reszta.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                    Input.ParseInputEvent(new InputEventMouseMotion { Relative = new Vector2(xy[0], xy[1]) });
                    return null;
                case "wait":
                    // Rounded to whole frames: 'wait 0.01' is 0.6 frames and runs one, while 'wait
                    // 0.005' runs none but still prints the state.
                    var klatki = Math.Round(double.Parse(reszta, CultureInfo.InvariantCulture) / Klatka);
                    for (var i = 0; i < klatki; i++, Czas += Klatka) Drzewo.Step(Klatka);
                    return Stan();
                case "body":
                    // The argument is a node path relative to the level, such as 'Check1', and the
                    // player node is reported as the body that entered it.
                    Poziom.GetNode<Area3D>(reszta).ReportBodyEntered(Gracz);
                    return null;
                case "area":
                    // Like 'body', but what enters is the player's child area Obszar, not the
                    // player.
                    Poziom.GetNode<Area3D>(reszta).ReportAreaEntered(Gracz.GetNode<Area3D>("Obszar"));
                    return null;
            }
        }
        catch (Exception e) when (e is FormatException or ArgumentException or KeyNotFoundException or InvalidCastException or IndexOutOfRangeException)
        {
            return $"nie rozumiem: {linia} ({e.Message})";
        }
        // Reached by any first word the switch does not know, such as 'jump'.
        return $"nieznane polecenie: {linia}";
    }

    /// <summary>
    /// 'Mouse1' and 'Mouse2' are the left and right buttons; any other word must be a member name
    /// of Key, such as 'W' or 'Space'. The names are checked first because Enum.Parse alone would
    /// also accept a number such as '87'.
    /// </summary>
    static InputEvent Zdarzenie(string klawisz, bool wcisniety) => klawisz switch
    {
        "Mouse1" => new InputEventMouseButton { ButtonIndex = MouseButton.Left, Pressed = wcisniety },
        "Mouse2" => new InputEventMouseButton { ButtonIndex = MouseButton.Right, Pressed = wcisniety },
        _ => new InputEventKey { PhysicalKeycode = Enum.GetNames<Key>().Contains(klawisz) ? Enum.Parse<Key>(klawisz) : throw new ArgumentException("klawisz"), Pressed = wcisniety },
    };

    public string Stan()
    {
        // Numbers of the visible lights, e.g. [2,3] when only Swiatlo2 and Swiatlo3 are shown.
        var swiatla = Enumerable.Range(1, 4).Where(i => Poziom.GetNode<Node3D>("Swiatlo" + i).Visible);
        var pasek = Poziom.GetNode<BossHpBar>("BossHpBar");
        // Each node in group Wrog as its path below the level and its HP, e.g. 'X/Wrog:3'; a node
        // of another type in that group makes the cast throw, which 'wait' reports as 'nie
        // rozumiem'.
        var wrogowie = Drzewo.GetNodesInGroup("Wrog").Cast<Wrog>().Select(w => $"{Sciezka(w)}:{w.HP}");
        var boss = Drzewo.GetFirstNodeInGroup("Boss") as Boss;
        // The invariant culture formats every value the same way on any system, e.g. t=0.50; the
        // door counts as open while its collision shape is disabled.
        return string.Create(CultureInfo.InvariantCulture, $"t={Czas:0.00} hp={Gracz.HpBar.Text.Text} poz={Gracz.Position} " +
            $"fps={Poziom.GetNode<Label>("FpsDisplay").Text} checkpoint={Sciezka(Drzewo.GetFirstNodeInGroup("Checkpoint"))} " +
            $"drzwi={(Poziom.GetNode<CollisionShape3D>("Drzwi/Ksztalt").Disabled ? "otwarte" : "zamkniete")} swiatla=[{string.Join(",", swiatla)}] kolor1={Poziom.GetNode<Swiatlo>("Swiatlo1").LightColor} " +
            $"pasek_bossa={(pasek.Visible ? $"{pasek.Value}/{pasek.MaxValue}" : "ukryty")} wrogowie=[{string.Join(" ", wrogowie)}] " +
            $"boss={(boss == null ? "brak" : $"{boss.HP}@{boss.Position}")}");
    }

    string Sciezka(Node wezel)
    {
        var czesci = new List<string>();
        // Climbs the parents up to the level and puts each name in front, so Poziom/A/B gives
        // 'A/B'; null gives an empty string, and a node outside the level gives its whole path
        // from root.
        for (; wezel != null && wezel != Poziom; wezel = wezel.GetParent()) czesci.Insert(0, (string)wezel.Name);
        return string.Join("/", czesci);
    }
}
