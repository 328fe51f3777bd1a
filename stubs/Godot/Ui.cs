// Stand-in for the Godot engine, not the engine: 2D and UI nodes and viewports. Nothing is drawn.
using System;

namespace Godot
{
    public class CanvasItem : Node
    {
        public bool Visible { get; set; } = true;
    }

    public class Node2D : CanvasItem { }

    public class Sprite2D : Node2D { }

    public class Control : CanvasItem { }

    public class Label : Control
    {
        public string Text { get; set; } = "";
    }

    public class Range : Control
    {
        private double _value;
        private double _maxValue = 100;

        public double Value
        {
            get => _value;
            // This stub only clamps between 0 and MaxValue; Godot's Range also rounds to Step (1
            // by default) and has a settable MinValue.
            set => _value = Math.Clamp(value, 0, _maxValue);
        }

        public double MaxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                Value = _value;
            }
        }
    }

    public class TextureProgressBar : Range { }

    public class Viewport : Node
    {
        public ViewportTexture GetTexture() => new();
    }

    public class SubViewport : Viewport { }
}
