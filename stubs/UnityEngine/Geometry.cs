// Stand-in for Unity's Rect, Bounds and Matrix4x4 value types.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		/// <summary>
		/// Unity's Rect also has xMin, xMax, center and Contains; this stub keeps only the four
		/// stored values.
		/// </summary>
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	[Serializable]
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public Vector3 size { get { return extents * 2f; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		// Grows the box to take in the point.
		public void Encapsulate(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			lo = new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z));
			hi = new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z));
			center = (lo + hi) * 0.5f;
			extents = (hi - lo) * 0.5f;
		}
	}

	// A 4x4 matrix, row-major fields as Unity names them (mRowColumn).
	[Serializable]
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		/// <summary>
		/// Unity's Matrix4x4 also has multiplication and MultiplyPoint; this stub has only identity
		/// and SetTRS.
		/// </summary>
		public static Matrix4x4 identity
		{
			get { return new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f }; }
		}

		// Translation, rotation and scale in one matrix: T * R * S.
		public void SetTRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			var xa = q * Vector3.right; var ya = q * Vector3.up; var za = q * Vector3.forward;
			m00 = xa.x * s.x; m01 = ya.x * s.y; m02 = za.x * s.z; m03 = pos.x;
			m10 = xa.y * s.x; m11 = ya.y * s.y; m12 = za.y * s.z; m13 = pos.y;
			m20 = xa.z * s.x; m21 = ya.z * s.y; m22 = za.z * s.z; m23 = pos.z;
			m30 = 0f; m31 = 0f; m32 = 0f; m33 = 1f;
		}
	}
}
