// Stand-in for the Unity engine, which cannot run here: vectors, rotations, colours and random numbers,
// with Unity's meaning (left-handed axes, Euler angles in degrees).
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float _x, float _y, float _z)
        {
            x = _x;
            y = _y;
            z = _z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 _a, Vector3 _b) => new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);
        public static Vector3 operator -(Vector3 _a, Vector3 _b) => new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);
        public static Vector3 operator -(Vector3 _a) => zero - _a;
        public static Vector3 operator *(Vector3 _a, float _d) => new Vector3(_a.x * _d, _a.y * _d, _a.z * _d);
        public static Vector3 operator /(Vector3 _a, float _d) => _a * (1 / _d);
        public static Vector3 Scale(Vector3 _a, Vector3 _b) => new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z);
        public static float Distance(Vector3 _a, Vector3 _b) => (_a - _b).magnitude;
        public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t) => _a + (_b - _a) * Mathf.Clamp01(_t);
        public static Vector3 ClampMagnitude(Vector3 _v, float _max) => _v.magnitude > _max ? _v.normalized * _max : _v;

        public static Vector3 MoveTowards(Vector3 _current, Vector3 _target, float _maxDelta) =>
            Distance(_current, _target) <= _maxDelta ? _target : _current + (_target - _current).normalized * _maxDelta;

        public static implicit operator Vector2(Vector3 _v) => new Vector2 { x = _v.x, y = _v.y };
        public static implicit operator N.Vector3(Vector3 _v) => new N.Vector3(_v.x, _v.y, _v.z);
        public static implicit operator Vector3(N.Vector3 _v) => new Vector3(_v.X, _v.Y, _v.Z);
    }

    public struct Vector2
    {
        public float x, y;
        public float magnitude => MathF.Sqrt(x * x + y * y);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => N.Quaternion.Identity;

        public static Quaternion Euler(float _x, float _y, float _z) =>
            N.Quaternion.CreateFromYawPitchRoll(_y * Mathf.Deg2Rad, _x * Mathf.Deg2Rad, _z * Mathf.Deg2Rad);

        public static Quaternion Inverse(Quaternion _q) => N.Quaternion.Inverse(_q);
        public static Quaternion Lerp(Quaternion _a, Quaternion _b, float _t) => N.Quaternion.Lerp(_a, _b, Mathf.Clamp01(_t));
        public static Quaternion operator *(Quaternion _a, Quaternion _b) => N.Quaternion.Multiply(_a, _b);
        public static Vector3 operator *(Quaternion _q, Vector3 _v) => N.Vector3.Transform(_v, _q);

        public static Quaternion FromToRotation(Vector3 _from, Vector3 _to)
        {
            var _axis = N.Vector3.Cross(_from.normalized, _to.normalized);
            var _w = 1 + N.Vector3.Dot(_from.normalized, _to.normalized);
            return N.Quaternion.Normalize(_w < 1e-6f ? new N.Quaternion(0, 0, 1, 0) : new N.Quaternion(_axis, _w));
        }

        public static Quaternion LookRotation(Vector3 _forward, Vector3 _up)
        {
            var _z = N.Vector3.Normalize(_forward);
            var _x = N.Vector3.Cross(_up, _z);
            if (_x.Length() < 1e-6f)
                return FromToRotation(Vector3.forward, _forward);
            _x = N.Vector3.Normalize(_x);
            var _y = N.Vector3.Cross(_z, _x);
            return N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(_x.X, _x.Y, _x.Z, 0, _y.X, _y.Y, _y.Z, 0,
                _z.X, _z.Y, _z.Z, 0, 0, 0, 0, 1));
        }

        public static implicit operator N.Quaternion(Quaternion _q) => new N.Quaternion(_q.x, _q.y, _q.z, _q.w);
        public static implicit operator Quaternion(N.Quaternion _q) => new Quaternion { x = _q.X, y = _q.Y, z = _q.Z, w = _q.W };
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180 / MathF.PI;
        public const float Deg2Rad = MathF.PI / 180;
        public static float Sin(float _f) => MathF.Sin(_f);
        public static float Cos(float _f) => MathF.Cos(_f);
        public static float Atan2(float _y, float _x) => MathF.Atan2(_y, _x);
        public static float Min(float _a, float _b) => MathF.Min(_a, _b);
        public static float Clamp(float _value, float _min, float _max) => MathF.Max(_min, MathF.Min(_max, _value));
        public static float Clamp01(float _value) => Clamp(_value, 0, 1);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float _r, float _g, float _b, float _a = 1)
        {
            r = _r;
            g = _g;
            b = _b;
            a = _a;
        }

        public static Color red => new Color(1, 0, 0);
        public static Color white => new Color(1, 1, 1);
    }

    public static class Random
    {
        private static System.Random random = new System.Random();
        public static void InitState(int _seed) => random = new System.Random(_seed);
        /// <summary>
        /// The stub draws from [0, 1) with System.Random.NextDouble, so it never returns 1. Unity's
        /// Random.value can return 1.
        /// </summary>
        public static float value => (float)random.NextDouble();
        /// <summary>
        /// The max is never reached here because value stays below 1. Unity's float Range can
        /// return both ends.
        /// </summary>
        public static float Range(float _min, float _max) => _min + (_max - _min) * value;
        public static int Range(int _min, int _max) => _max > _min ? random.Next(_min, _max) : _min;
    }
}
