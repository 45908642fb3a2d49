using System;

namespace Tools
{
    /// <summary>
    /// A point or direction in 3D space.
    /// </summary>
    public struct Vector3D
    {
        public float X, Y, Z;

        public Vector3D(double x, double y, double z)
        {
            X = (float)x;
            Y = (float)y;
            Z = (float)z;
        }

        public static Vector3D FromArray(double[] a)
        {
            return new Vector3D(a[0], a[1], a[2]);
        }

        public static Vector3D operator +(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3D operator -(Vector3D a, Vector3D b)
        {
            return new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3D operator /(Vector3D a, double d)
        {
            return new Vector3D(a.X / d, a.Y / d, a.Z / d);
        }

        public Vector3D CrossProduct(Vector3D b)
        {
            return new Vector3D(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);
        }

        /// <summary>
        /// Length of the vector.
        /// </summary>
        public double Size()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public Vector3D Move(float dx, float dy, float dz)
        {
            return new Vector3D(X + dx, Y + dy, Z + dz);
        }

        /// <summary>
        /// Turns the point about the X axis by angle degrees, in the sense of GL.Rotate(angle, 1, 0, 0).
        /// </summary>
        public Vector3D rotateAxisX(double angle)
        {
            double a = angle * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
            return new Vector3D(X, Y * c - Z * s, Y * s + Z * c);
        }

        /// <summary>
        /// Turns the point about the Y axis by angle degrees, in the sense of GL.Rotate(angle, 0, 1, 0).
        /// </summary>
        public Vector3D rotateAxisY(double angle)
        {
            double a = angle * Math.PI / 180, c = Math.Cos(a), s = Math.Sin(a);
            return new Vector3D(X * c + Z * s, Y, Z * c - X * s);
        }
    }

    public struct Vector2D
    {
        public float X, Y;
    }

    /// <summary>
    /// Vertex indices of one triangle of a mesh.
    /// </summary>
    public struct Triangle
    {
        public int Index1, Index2, Index3;
    }
}
