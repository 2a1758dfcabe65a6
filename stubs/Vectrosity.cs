// Stand-in for Vectrosity, the line-drawing library that src/DrawLinesTouch.cs uses to draw
// finger strokes. Nothing is rendered: each line keeps its points and counts its Draw calls, and
// the live lines are listed in VectorLine.Lines so the console player can print them.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Continuous,
        Discrete,
        Points
    }

    public enum Joins
    {
        Fill,
        Weld,
        None
    }

    public class VectorLine
    {
        // Every line made and not yet destroyed, oldest first.
        public static readonly List<VectorLine> Lines = new List<VectorLine>();

        public string name;
        public List<Vector2> points2;
        public Material material;
        public float lineWidth;
        public LineType lineType;
        public Joins joins;
        public int endPointsUpdate;
        public bool active = true;

        // How many times Draw ran, and a copy of the points as they were at the last Draw.
        public int DrawCount { get; private set; }

        public VectorLine(string name, List<Vector2> points, Material material, float width, LineType lineType, Joins joins)
        {
            this.name = name;
            this.points2 = points ?? new List<Vector2>();
            this.material = material;
            this.lineWidth = width;
            this.lineType = lineType;
            this.joins = joins;
            Lines.Add(this);
        }

        public void Draw()
        {
            DrawCount++;
        }

        public static void Destroy(ref VectorLine line)
        {
            if (line != null)
            {
                Lines.Remove(line);
                line.active = false;
            }
            line = null;
        }

        public override string ToString()
        {
            string text = string.Format("{0} active={1} points={2} draws={3}", name, active, points2.Count, DrawCount);
            if (points2.Count > 0)
            {
                Vector2 first = points2[0];
                Vector2 last = points2[points2.Count - 1];
                text += string.Format(" first=({0}, {1}) last=({2}, {3})", first.x, first.y, last.x, last.y);
            }
            return text;
        }
    }
}
