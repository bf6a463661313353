namespace MelsaVio
{
    /// <summary>
    /// 2D vector for the layout drawing.
    /// </summary>
    public readonly struct Vector2
    {
        public float X { get; }
        public float Y { get; }

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Y / X; infinite for a vertical vector.
        /// </summary>
        public float Slope => Y / X;

        /// <summary>
        /// Length of the vector.
        /// </summary>
        public float Distance => (float)Math.Sqrt(X * X + Y * Y);

        /// <summary>
        /// The vector scaled to length 1; the zero vector stays zero.
        /// </summary>
        public Vector2 Norm
        {
            get
            {
                var distance = Distance;
                return distance == 0 ? this : new Vector2(X / distance, Y / distance);
            }
        }

        public static Vector2 operator *(Vector2 v, float scale) => new Vector2(v.X * scale, v.Y * scale);
        public static Vector2 operator *(float scale, Vector2 v) => v * scale;

        public override string ToString() => $"({X}, {Y})";
    }
}
