// Stand-in for UnityEngine's Quaternion (Unity is not available here).
using System;

namespace UnityEngine
{
    public struct Quaternion
    {
        public const float kEpsilon = 0.000001f;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        // Degrees, each in 0..360, ZXY convention (inverse of Euler).
        public Vector3 eulerAngles
        {
            get
            {
                float[,] m = ToMatrix(this);
                float ex, ey, ez;
                if (m[1, 2] < 0.999f)
                {
                    if (m[1, 2] > -0.999f)
                    {
                        ex = (float)Math.Asin(-m[1, 2]);
                        ey = (float)Math.Atan2(m[0, 2], m[2, 2]);
                        ez = (float)Math.Atan2(m[1, 0], m[1, 1]);
                    }
                    else
                    {
                        ex = (float)Math.PI * 0.5f;
                        ey = (float)Math.Atan2(m[0, 1], m[0, 0]);
                        ez = 0f;
                    }
                }
                else
                {
                    ex = -(float)Math.PI * 0.5f;
                    ey = (float)Math.Atan2(-m[0, 1], m[0, 0]);
                    ez = 0f;
                }
                return new Vector3(MakePositive(ex * Mathf.Rad2Deg), MakePositive(ey * Mathf.Rad2Deg), MakePositive(ez * Mathf.Rad2Deg));
            }
            set { this = Euler(value); }
        }

        static float MakePositive(float a)
        {
            const float negativeFlip = -0.0001f * Mathf.Rad2Deg;
            const float positiveFlip = 360f + negativeFlip;
            if (a < negativeFlip) a += 360f;
            else if (a > positiveFlip) a -= 360f;
            return a;
        }

        // Rotates z degrees about Z, then x about X, then y about Y: q = qY * qX * qZ.
        public static Quaternion Euler(float x, float y, float z)
        {
            float hx = x * Mathf.Deg2Rad * 0.5f, hy = y * Mathf.Deg2Rad * 0.5f, hz = z * Mathf.Deg2Rad * 0.5f;
            float cX = (float)Math.Cos(hx), sX = (float)Math.Sin(hx);
            float cY = (float)Math.Cos(hy), sY = (float)Math.Sin(hy);
            float cZ = (float)Math.Cos(hz), sZ = (float)Math.Sin(hz);
            return new Quaternion(
                cY * sX * cZ + sY * cX * sZ,
                sY * cX * cZ - cY * sX * sZ,
                cY * cX * sZ - sY * sX * cZ,
                cY * cX * cZ + sY * sX * sZ);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag <= 0.000001f) return identity;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = (float)Math.Sin(half) / mag;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        // +Z points along forward, +Y as close to upwards as possible.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            float mag = forward.magnitude;
            // A near-zero forward gives identity here without any message; Unity also returns
            // identity in this case, but it logs "Look rotation viewing vector is zero".
            if (mag < Vector3.kEpsilon) return identity;
            Vector3 zAxis = forward / mag;
            Vector3 xAxis = Vector3.Cross(upwards, zAxis);
            float xm = xAxis.magnitude;
            if (xm < Vector3.kEpsilon)
                return FromToRotation(Vector3.forward, zAxis);
            xAxis /= xm;
            Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
            var m = new float[3, 3]
            {
                { xAxis.x, yAxis.x, zAxis.x },
                { xAxis.y, yAxis.y, zAxis.y },
                { xAxis.z, yAxis.z, zAxis.z },
            };
            return FromMatrix(m);
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            float lm = fromDirection.magnitude, rm = toDirection.magnitude;
            if (lm < Vector3.kEpsilon || rm < Vector3.kEpsilon) return identity;
            return FromMatrix(FromToMatrix(fromDirection / lm, toDirection / rm));
        }

        // Moller & Hughes "Efficiently building a matrix to rotate one vector to another", as used by Unity.
        static float[,] FromToMatrix(Vector3 from, Vector3 to)
        {
            float[] f = { from.x, from.y, from.z }, t = { to.x, to.y, to.z };
            var m = new float[3, 3];
            float e = Vector3.Dot(from, to);
            if (Math.Abs(e) > 1f - 0.000001f)
            {
                float[] xv = { Math.Abs(f[0]), Math.Abs(f[1]), Math.Abs(f[2]) };
                if (xv[0] < xv[1])
                {
                    if (xv[0] < xv[2]) { xv[0] = 1f; xv[1] = xv[2] = 0f; }
                    else { xv[2] = 1f; xv[0] = xv[1] = 0f; }
                }
                else
                {
                    if (xv[1] < xv[2]) { xv[1] = 1f; xv[0] = xv[2] = 0f; }
                    else { xv[2] = 1f; xv[0] = xv[1] = 0f; }
                }
                float[] u = { xv[0] - f[0], xv[1] - f[1], xv[2] - f[2] };
                float[] v = { xv[0] - t[0], xv[1] - t[1], xv[2] - t[2] };
                float uu = u[0] * u[0] + u[1] * u[1] + u[2] * u[2];
                float vv = v[0] * v[0] + v[1] * v[1] + v[2] * v[2];
                float uv = u[0] * v[0] + u[1] * v[1] + u[2] * v[2];
                float c1 = 2f / uu, c2 = 2f / vv, c3 = c1 * c2 * uv;
                for (int i = 0; i < 3; i++)
                {
                    for (int j = 0; j < 3; j++)
                        m[i, j] = -c1 * u[i] * u[j] - c2 * v[i] * v[j] + c3 * v[i] * u[j];
                    m[i, i] += 1f;
                }
            }
            else
            {
                Vector3 v = Vector3.Cross(from, to);
                float h = 1f / (1f + e);
                float hvx = h * v.x, hvz = h * v.z, hvxy = hvx * v.y, hvxz = hvx * v.z, hvyz = hvz * v.y;
                m[0, 0] = e + hvx * v.x; m[0, 1] = hvxy - v.z; m[0, 2] = hvxz + v.y;
                m[1, 0] = hvxy + v.z; m[1, 1] = e + h * v.y * v.y; m[1, 2] = hvyz - v.x;
                m[2, 0] = hvxz - v.y; m[2, 1] = hvyz + v.x; m[2, 2] = e + hvz * v.z;
            }
            return m;
        }

        internal static float[,] ToMatrix(Quaternion q)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new float[3, 3]
            {
                { 1f - (yy + zz), xy - wz, xz + wy },
                { xy + wz, 1f - (xx + zz), yz - wx },
                { xz - wy, yz + wx, 1f - (xx + yy) },
            };
        }

        // Shoemake's matrix-to-quaternion, as in Unity's MatrixToQuaternion.
        static Quaternion FromMatrix(float[,] m)
        {
            var q = new float[4];
            float trace = m[0, 0] + m[1, 1] + m[2, 2];
            if (trace > 0f)
            {
                float root = (float)Math.Sqrt(trace + 1f);
                q[3] = 0.5f * root;
                root = 0.5f / root;
                q[0] = (m[2, 1] - m[1, 2]) * root;
                q[1] = (m[0, 2] - m[2, 0]) * root;
                q[2] = (m[1, 0] - m[0, 1]) * root;
            }
            else
            {
                int[] next = { 1, 2, 0 };
                int i = 0;
                if (m[1, 1] > m[0, 0]) i = 1;
                if (m[2, 2] > m[i, i]) i = 2;
                int j = next[i], k = next[j];
                float root = (float)Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1f);
                q[i] = 0.5f * root;
                root = 0.5f / root;
                q[3] = (m[k, j] - m[j, k]) * root;
                q[j] = (m[j, i] + m[i, j]) * root;
                q[k] = (m[k, i] + m[i, k]) * root;
            }
            return Normalize(new Quaternion(q[0], q[1], q[2], q[3]));
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon) return identity;
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return dot > 1f - kEpsilon ? 0f : (float)Math.Acos(dot) * 2f * Mathf.Rad2Deg;
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));

        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            if (Dot(a, b) < 0f) b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            return Normalize(new Quaternion(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y),
                                            a.z + t * (b.z - a.z), a.w + t * (b.w - a.w)));
        }

        public static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            float dot = Dot(a, b);
            if (dot < 0f) { dot = -dot; b = new Quaternion(-b.x, -b.y, -b.z, -b.w); }
            if (dot < 0.95f)
            {
                float angle = (float)Math.Acos(dot);
                float sinadiv = 1f / (float)Math.Sin(angle);
                float sinat = (float)Math.Sin(angle * t);
                float sinaomt = (float)Math.Sin(angle * (1f - t));
                return new Quaternion((a.x * sinaomt + b.x * sinat) * sinadiv, (a.y * sinaomt + b.y * sinat) * sinadiv,
                                      (a.z * sinaomt + b.z * sinat) * sinadiv, (a.w * sinaomt + b.w * sinat) * sinadiv);
            }
            return LerpUnclamped(a, b, t);
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            if (angle == 0f) return to;
            return SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 p)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new Vector3(
                (1f - (yy + zz)) * p.x + (xy - wz) * p.y + (xz + wy) * p.z,
                (xy + wz) * p.x + (1f - (xx + zz)) * p.y + (yz - wx) * p.z,
                (xz - wy) * p.x + (yz + wx) * p.y + (1f - (xx + yy)) * p.z);
        }
    }
}
