// The geometry of the 2D physics of the plain stand-in of the Unity engine (written from the game's callers): a collider's
// world shape as a circle or as convex pieces (polygons, or two-point segments for edges), their contacts by separating
// axes, and rays against them.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Of keeps the attached body only when PhysicsWorld.Live accepts it, passes the shape to
    /// collider.Build, and then computes the axis-aligned bounds that Near checks, with a margin,
    /// before any exact test. AddPolygon stores each polygon piece counter-clockwise, and
    /// EdgeNormal relies on that order for the outward normals used by the contact and ray code.
    /// Translate shifts the center, pieces and bounds in place, so the bounds stay valid without
    /// calling UpdateBounds again. Collide keeps the deepest pair of pieces and finds no contact
    /// between two edge shapes, while Raycast keeps the nearest piece it hits.
    /// </summary>
    class Shape2D
    {
        public Collider2D collider;
        public Rigidbody2D body;
        public bool isCircle;
        public bool isEdge;
        public Vector2 center;
        public float radius;
        public readonly List<Vector2[]> pieces = new List<Vector2[]>();
        public Vector2 min, max;

        public static Shape2D Of(Collider2D collider)
        {
            Shape2D shape = new Shape2D();
            shape.collider = collider;
            shape.isEdge = collider is EdgeCollider2D;
            Rigidbody2D body = collider.attachedRigidbody;
            shape.body = body != null && PhysicsWorld.Live(body) ? body : null;
            collider.Build(shape);
            shape.UpdateBounds();
            return shape;
        }

        public bool Empty
        {
            get { return !isCircle && pieces.Count == 0; }
        }

        public void SetCircle(Vector2 c, float r)
        {
            isCircle = true;
            center = c;
            radius = r;
        }

        public void AddSegment(Vector2 a, Vector2 b)
        {
            if ((b - a).sqrMagnitude > 1e-12f)
                pieces.Add(new[] { a, b });
        }

        /// <summary>A closed outline: turned counter-clockwise, kept whole when convex, else cut into triangles.</summary>
        public void AddPolygon(Vector2[] outline)
        {
            List<Vector2> pts = new List<Vector2>();
            foreach (Vector2 p in outline)
            {
                if (pts.Count == 0 || (pts[pts.Count - 1] - p).sqrMagnitude > 1e-12f)
                    pts.Add(p);
            }
            while (pts.Count > 1 && (pts[0] - pts[pts.Count - 1]).sqrMagnitude <= 1e-12f)
                pts.RemoveAt(pts.Count - 1);
            if (pts.Count < 3)
            {
                if (pts.Count == 2)
                    AddSegment(pts[0], pts[1]);
                return;
            }
            if (SignedArea(pts) < 0f)
                pts.Reverse();
            if (IsConvex(pts))
                pieces.Add(pts.ToArray());
            else
                pieces.AddRange(Triangulate(pts));
        }

        public void UpdateBounds()
        {
            if (isCircle)
            {
                min = center - Vector2.one * radius;
                max = center + Vector2.one * radius;
                return;
            }
            min = new Vector2(float.PositiveInfinity, float.PositiveInfinity);
            max = new Vector2(float.NegativeInfinity, float.NegativeInfinity);
            foreach (Vector2[] piece in pieces)
            {
                foreach (Vector2 p in piece)
                {
                    min = Vector2.Min(min, p);
                    max = Vector2.Max(max, p);
                }
            }
        }

        public void Translate(Vector2 d)
        {
            center += d;
            foreach (Vector2[] piece in pieces)
            {
                for (int i = 0; i < piece.Length; i++)
                    piece[i] += d;
            }
            min += d;
            max += d;
        }

        public bool Near(Shape2D other, float margin)
        {
            return min.x <= other.max.x + margin && other.min.x <= max.x + margin && min.y <= other.max.y + margin && other.min.y <= max.y + margin;
        }

        // ---- polygons ----

        static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        static float SignedArea(List<Vector2> pts)
        {
            float area = 0f;
            for (int i = 0; i < pts.Count; i++)
                area += Cross(pts[i], pts[(i + 1) % pts.Count]);
            return area * 0.5f;
        }

        static bool IsConvex(List<Vector2> pts)
        {
            for (int i = 0; i < pts.Count; i++)
            {
                Vector2 a = pts[i], b = pts[(i + 1) % pts.Count], c = pts[(i + 2) % pts.Count];
                if (Cross(b - a, c - b) < -1e-6f * ((b - a).magnitude * (c - b).magnitude))
                    return false;
            }
            return true;
        }

        // Ear clipping of a counter-clockwise simple polygon.
        static List<Vector2[]> Triangulate(List<Vector2> pts)
        {
            List<Vector2[]> triangles = new List<Vector2[]>();
            List<Vector2> left = new List<Vector2>(pts);
            int guard = left.Count * left.Count + 10;
            while (left.Count > 3 && guard-- > 0)
            {
                bool cut = false;
                for (int i = 0; i < left.Count && !cut; i++)
                {
                    Vector2 a = left[(i + left.Count - 1) % left.Count], b = left[i], c = left[(i + 1) % left.Count];
                    float turn = Cross(b - a, c - b);
                    if (Mathf.Abs(turn) <= 1e-9f * ((b - a).sqrMagnitude + (c - b).sqrMagnitude))
                    {
                        left.RemoveAt(i);
                        cut = true;
                        break;
                    }
                    if (turn < 0f)
                        continue;
                    bool ear = true;
                    foreach (Vector2 p in left)
                    {
                        if (p != a && p != b && p != c && InTriangle(p, a, b, c))
                        {
                            ear = false;
                            break;
                        }
                    }
                    if (ear)
                    {
                        triangles.Add(new[] { a, b, c });
                        left.RemoveAt(i);
                        cut = true;
                    }
                }
                if (!cut)
                    break;
            }
            if (left.Count == 3)
                triangles.Add(left.ToArray());
            return triangles;
        }

        static bool InTriangle(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
        {
            return Cross(b - a, p - a) >= 0f && Cross(c - b, p - b) >= 0f && Cross(a - c, p - c) >= 0f;
        }

        // Outward normal of the edge a->b of a counter-clockwise piece.
        static Vector2 EdgeNormal(Vector2 a, Vector2 b)
        {
            Vector2 e = b - a;
            return new Vector2(e.y, -e.x).normalized;
        }

        static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len2 = ab.sqrMagnitude;
            float t = len2 <= 0f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / len2);
            return a + ab * t;
        }

        // ---- contacts ----

        /// <summary>
        /// How a touches b: the normal points from b to a (the way a must move out), depth is the overlap along it
        /// (negative: the gap), point is a point of the contact. False when they are farther apart than margin.
        /// </summary>
        public static bool Collide(Shape2D a, Shape2D b, float margin, out Vector2 normal, out float depth, out Vector2 point)
        {
            normal = Vector2.up;
            depth = float.NegativeInfinity;
            point = Vector2.zero;
            bool found = false;
            if (a.isCircle && b.isCircle)
            {
                Vector2 d = a.center - b.center;
                float dist = d.magnitude;
                normal = dist > 1e-9f ? d / dist : Vector2.up;
                depth = a.radius + b.radius - dist;
                point = b.center + normal * b.radius;
                found = true;
            }
            else if (a.isCircle || b.isCircle)
            {
                Shape2D circle = a.isCircle ? a : b, other = a.isCircle ? b : a;
                foreach (Vector2[] piece in other.pieces)
                {
                    Vector2 n, p;
                    float d = CirclePiece(circle.center, circle.radius, piece, out n, out p);
                    if (d > depth)
                    {
                        depth = d;
                        normal = a.isCircle ? n : -n;
                        point = p;
                        found = true;
                    }
                }
            }
            else if (!(a.isEdge && b.isEdge))
            {
                foreach (Vector2[] pa in a.pieces)
                {
                    foreach (Vector2[] pb in b.pieces)
                    {
                        Vector2 n, p;
                        float d = PiecePiece(pa, pb, out n, out p);
                        if (d > depth)
                        {
                            depth = d;
                            normal = n;
                            point = p;
                            found = true;
                        }
                    }
                }
            }
            return found && depth > -margin;
        }

        // Circle against a convex piece; the normal points from the piece to the circle.
        static float CirclePiece(Vector2 c, float r, Vector2[] piece, out Vector2 normal, out Vector2 point)
        {
            if (piece.Length == 2)
            {
                point = ClosestOnSegment(c, piece[0], piece[1]);
                Vector2 d = c - point;
                float dist = d.magnitude;
                normal = dist > 1e-9f ? d / dist : EdgeNormal(piece[0], piece[1]);
                return r - dist;
            }
            bool inside = true;
            float best = float.PositiveInfinity;
            point = c;
            Vector2 edgeNormal = Vector2.up;
            for (int i = 0; i < piece.Length; i++)
            {
                Vector2 a = piece[i], b = piece[(i + 1) % piece.Length];
                Vector2 n = EdgeNormal(a, b);
                if (Vector2.Dot(c - a, n) > 0f)
                    inside = false;
                Vector2 q = ClosestOnSegment(c, a, b);
                float dist = (c - q).magnitude;
                if (dist < best)
                {
                    best = dist;
                    point = q;
                    edgeNormal = n;
                }
            }
            if (inside)
            {
                normal = edgeNormal;
                return r + best;
            }
            normal = best > 1e-9f ? (c - point) / best : edgeNormal;
            return r - best;
        }

        // Separating axes of two convex pieces; the normal points from pb to pa.
        static float PiecePiece(Vector2[] pa, Vector2[] pb, out Vector2 normal, out Vector2 point)
        {
            float best = float.PositiveInfinity;
            normal = Vector2.up;
            bool referenceOnB = true;
            for (int side = 0; side < 2; side++)
            {
                Vector2[] poly = side == 0 ? pa : pb;
                for (int i = 0; i < poly.Length; i++)
                {
                    Vector2 axis = EdgeNormal(poly[i], poly[(i + 1) % poly.Length]);
                    float aMin, aMax, bMin, bMax;
                    Project(pa, axis, out aMin, out aMax);
                    Project(pb, axis, out bMin, out bMax);
                    float up = bMax - aMin, down = aMax - bMin;
                    float d = up < down ? up : down;
                    if (d < best)
                    {
                        best = d;
                        normal = up < down ? axis : -axis;
                        referenceOnB = side == 1;
                    }
                }
            }
            // The contact point: the deepest vertices of the other piece (their middle when a side lies flat).
            Vector2[] incident = referenceOnB ? pa : pb;
            float sign = referenceOnB ? -1f : 1f;
            float deepest = float.NegativeInfinity, shallowest = float.PositiveInfinity;
            foreach (Vector2 v in incident)
            {
                float s = sign * Vector2.Dot(v, normal);
                deepest = Mathf.Max(deepest, s);
                shallowest = Mathf.Min(shallowest, s);
            }
            float tol = 0.01f * (deepest - shallowest) + 1e-6f;
            Vector2 sum = Vector2.zero;
            int count = 0;
            foreach (Vector2 v in incident)
            {
                if (sign * Vector2.Dot(v, normal) >= deepest - tol)
                {
                    sum += v;
                    count++;
                }
            }
            point = sum / count;
            return best;
        }

        static void Project(Vector2[] poly, Vector2 axis, out float min, out float max)
        {
            min = float.PositiveInfinity;
            max = float.NegativeInfinity;
            foreach (Vector2 p in poly)
            {
                float s = Vector2.Dot(p, axis);
                min = Mathf.Min(min, s);
                max = Mathf.Max(max, s);
            }
        }

        // ---- rays ----

        /// <summary>Where the ray (unit direction) first meets the shape within maxDistance; a ray starting inside meets it at 0.</summary>
        public bool Raycast(Vector2 origin, Vector2 dir, float maxDistance, out float distance, out Vector2 normal)
        {
            distance = float.PositiveInfinity;
            normal = -dir;
            bool hit = false;
            if (isCircle)
            {
                Vector2 m = origin - center;
                float c = m.sqrMagnitude - radius * radius;
                if (c <= 0f)
                {
                    distance = 0f;
                    return true;
                }
                float b = Vector2.Dot(m, dir);
                float disc = b * b - c;
                if (b > 0f || disc < 0f)
                    return false;
                float t = -b - Mathf.Sqrt(disc);
                if (t > maxDistance)
                    return false;
                distance = t;
                normal = (origin + dir * t - center).normalized;
                return true;
            }
            foreach (Vector2[] piece in pieces)
            {
                float t;
                Vector2 n;
                bool met = piece.Length == 2 ? RaySegment(origin, dir, piece[0], piece[1], out t, out n) : RayPiece(origin, dir, piece, out t, out n);
                if (met && t <= maxDistance && t < distance)
                {
                    distance = t;
                    normal = n;
                    hit = true;
                }
            }
            return hit;
        }

        static bool RaySegment(Vector2 o, Vector2 d, Vector2 a, Vector2 b, out float t, out Vector2 normal)
        {
            t = 0f;
            Vector2 e = b - a;
            normal = EdgeNormal(a, b);
            float den = Cross(d, e);
            if (Mathf.Abs(den) < 1e-12f)
                return false;
            t = Cross(a - o, e) / den;
            float u = Cross(a - o, d) / den;
            if (t < 0f || u < 0f || u > 1f)
                return false;
            if (Vector2.Dot(normal, d) > 0f)
                normal = -normal;
            return true;
        }

        // Cyrus-Beck clipping against a convex counter-clockwise piece.
        static bool RayPiece(Vector2 o, Vector2 d, Vector2[] piece, out float t, out Vector2 normal)
        {
            float enter = 0f, exit = float.PositiveInfinity;
            normal = -d;
            t = 0f;
            for (int i = 0; i < piece.Length; i++)
            {
                Vector2 a = piece[i], b = piece[(i + 1) % piece.Length];
                Vector2 n = EdgeNormal(a, b);
                float num = Vector2.Dot(n, a - o);
                float den = Vector2.Dot(n, d);
                if (Mathf.Abs(den) < 1e-12f)
                {
                    if (num < 0f)
                        return false;
                    continue;
                }
                float s = num / den;
                if (den < 0f)
                {
                    if (s > enter)
                    {
                        enter = s;
                        normal = n;
                    }
                }
                else if (s < exit)
                    exit = s;
                if (enter > exit)
                    return false;
            }
            t = enter;
            return true;
        }
    }
}
