// Stand-in for Unity's UnityEngine: plain 2D physics (Rigidbody2D, BoxCollider2D, Linecast, triggers, layer collision matrix).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public Vector2 center { get; set; }
		internal bool Live => this && enabled && gameObject.activeInHierarchy;
		internal void Box(out float x0, out float y0, out float x1, out float y1)
		{
			Vector3 p = transform.position;
			x0 = p.x + center.x - size.x / 2; x1 = x0 + size.x;
			y0 = p.y + center.y - size.y / 2; y1 = y0 + size.y;
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public bool isKinematic { get; set; }
		public float gravityScale { get; set; } = 1;
		/// <summary>
		/// Adds force times 0.02 straight to velocity with no mass term, whereas Unity's default
		/// force mode divides by the body's mass, so the two agree only for a body of mass 1 at the
		/// default fixed step of 0.02.
		/// </summary>
		public void AddForce(Vector2 force) => velocity += force * 0.02f;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		const float Eps = 1e-4f;
		static readonly bool[,] ignored = new bool[32, 32];
		static readonly List<BoxCollider2D> boxes = new List<BoxCollider2D>();
		static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		static readonly HashSet<(Rigidbody2D, BoxCollider2D)> touching = new HashSet<(Rigidbody2D, BoxCollider2D)>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = ~4)
		{
			BoxCollider2D best = null;
			float bestT = float.MaxValue;
			foreach (var b in boxes)
			{
				if (!b.Live || (layerMask & (1 << b.gameObject.layer)) == 0) continue;
				b.Box(out float x0, out float y0, out float x1, out float y1);
				float t0 = 0, t1 = 1;
				if (Slab(start.x, end.x - start.x, x0, x1, ref t0, ref t1) && Slab(start.y, end.y - start.y, y0, y1, ref t0, ref t1) && t0 < bestT)
				{
					bestT = t0;
					best = b;
				}
			}
			return new RaycastHit2D { collider = best };
		}

		static bool Slab(float a, float d, float lo, float hi, ref float t0, ref float t1)
		{
			if (Math.Abs(d) < 1e-9f) return a >= lo && a <= hi;
			float ta = (lo - a) / d, tb = (hi - a) / d;
			if (ta > tb) { float s = ta; ta = tb; tb = s; }
			t0 = Math.Max(t0, ta);
			t1 = Math.Min(t1, tb);
			return t0 <= t1;
		}

		internal static void Register(Component c)
		{
			if (c is BoxCollider2D b) boxes.Add(b);
			if (c is Rigidbody2D r) bodies.Add(r);
		}

		internal static void Sweep()
		{
			boxes.RemoveAll(b => b.destroyed);
			bodies.RemoveAll(b => b.destroyed);
			touching.RemoveWhere(p => p.Item1.destroyed || p.Item2.destroyed);
		}

		internal static void Clear()
		{
			boxes.Clear(); bodies.Clear(); touching.Clear();
			Array.Clear(ignored, 0, ignored.Length);
		}

		static bool Overlap(float ax0, float ay0, float ax1, float ay1, float bx0, float by0, float bx1, float by1)
			=> ax0 < bx1 - Eps && bx0 < ax1 - Eps && ay0 < by1 - Eps && by0 < ay1 - Eps;

		internal static void Step(float dt)
		{
			foreach (var body in bodies.ToArray())
			{
				if (!body || !body.gameObject.activeInHierarchy) continue;
				var box = body.GetComponent<BoxCollider2D>();
				bool hasBox = box != null && box.Live;
				if (!body.isKinematic)
				{
					Vector2 v = body.velocity;
					v.y += -9.81f * body.gravityScale * dt;
					Vector3 pos = body.transform.position;
					if (hasBox)
					{
						int layer = body.gameObject.layer;
						var solids = new List<BoxCollider2D>();
						box.Box(out float x0, out float y0, out float x1, out float y1);
						foreach (var b in boxes)
						{
							if (b.gameObject == body.gameObject || !b.Live || b.isTrigger || ignored[layer, b.gameObject.layer]) continue;
							b.Box(out float bx0, out float by0, out float bx1, out float by1);
							// Only boxes that the body does not already overlap become blockers,
							// so a body that starts inside a box moves through it, whereas Unity's
							// solver would push the two apart.
							if (!Overlap(x0, y0, x1, y1, bx0, by0, bx1, by1)) solids.Add(b);
						}
						float dx = Move(v.x * dt, x0, x1, y0, y1, solids, true);
						if (dx != v.x * dt) v.x = 0;
						pos.x += dx; x0 += dx; x1 += dx;
						float dy = Move(v.y * dt, y0, y1, x0, x1, solids, false);
						if (dy != v.y * dt) v.y = 0;
						pos.y += dy;
					}
					else { pos.x += v.x * dt; pos.y += v.y * dt; }
					body.transform.position = pos;
					body.velocity = v;
				}
				else body.transform.position += (Vector3)(body.velocity * dt);
				if (hasBox) Triggers(body, box);
			}
		}

		static float Move(float d, float lo, float hi, float side0, float side1, List<BoxCollider2D> solids, bool alongX)
		{
			if (d == 0) return 0;
			foreach (var b in solids)
			{
				b.Box(out float bx0, out float by0, out float bx1, out float by1);
				float blo = alongX ? bx0 : by0, bhi = alongX ? bx1 : by1, s0 = alongX ? by0 : bx0, s1 = alongX ? by1 : bx1;
				if (!(side0 < s1 - Eps && s0 < side1 - Eps)) continue;
				if (d > 0 && blo >= hi - Eps && blo < hi + d) d = Math.Max(0, blo - hi);
				else if (d < 0 && bhi <= lo + Eps && bhi > lo + d) d = Math.Min(0, bhi - lo);
			}
			return d;
		}

		static void Triggers(Rigidbody2D body, BoxCollider2D box)
		{
			box.Box(out float x0, out float y0, out float x1, out float y1);
			int layer = body.gameObject.layer;
			foreach (var b in boxes.ToArray())
			{
				if (!b.isTrigger || b.gameObject == body.gameObject) continue;
				var key = (body, b);
				bool over = false;
				if (b.Live && !ignored[layer, b.gameObject.layer])
				{
					b.Box(out float bx0, out float by0, out float bx1, out float by1);
					over = Overlap(x0, y0, x1, y1, bx0, by0, bx1, by1);
				}
				// Leaving a trigger only forgets the pair and sends no OnTriggerExit2D, and only
				// the body's object is told, whereas Unity sends the exit message and also tells
				// the trigger's object.
				if (!over) { touching.Remove(key); continue; }
				string msg = touching.Add(key) ? "OnTriggerEnter2D" : "OnTriggerStay2D";
				if (body && body.gameObject.activeInHierarchy) Engine.Send(body.gameObject, msg, b, true);
			}
		}
	}
}
