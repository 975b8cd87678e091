/*
 * Builds a 2D Kochanek-Bartels curve through the serialized points, treating each neighbouring
 * pair as one cubic Hermite segment whose tangents come from tension, bias and continuity. The two
 * extra control points supply the outer neighbours for the first and last segments. CalculateKBS()
 * samples every segment for gizmo drawing, and CalculateKBS(percent) finds one point from a 0–1
 * fraction of the whole curve; both pass their segment to GetPoint.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Projectiles
{
    [CreateAssetMenu(fileName = "Spline", menuName = "Projectiles/Kochanek-Bartels Spline")]
    public class KochanekBartelsSpline : ScriptableObject
    {
        [SerializeField]
        internal Vector2 startingControlPoint;
        /// <summary>
        /// Samples per segment are taken at t = 0, 0.1, 0.2 and onward while t stays below 1.
        /// </summary>
        private const float divisions = 10f;

        [SerializeField]
        internal Vector2[] points;
        
        [SerializeField]
        internal Vector2 endingControlPoint;
        
        [Range(-1, 1)] [SerializeField]
        internal float tension;
        
        [Range(-1, 1)] [SerializeField]
        internal float bias;

        [Range(-1, 1)] [SerializeField]
        internal float continuity;
        
        /// <summary>
        /// Needs at least two points; each of the Length − 1 segments adds its samples in order, so
        /// the list runs from the first point toward the last.
        /// </summary>
        internal List<Vector2> CalculateKBS()
        {
            List<Vector2> points = new List<Vector2>();

            for (int i = 0; i != this.points.Length - 1; i++)
            {
                Vector2 p0 = i == 0 ? startingControlPoint : this.points[i - 1];
                Vector2 p3 = i == this.points.Length - 2 ? endingControlPoint : this.points[i + 2];
                Vector2 p1 = this.points[i];
                Vector2 p2 = this.points[i + 1];
                
                // m1 is the tangent leaving p1 and m2 the one arriving at p2; with all three
                // settings at 0, m1 reduces to 0.5 * (p2 − p0), the Catmull-Rom tangent.
                Vector2 m1 = 0.5f * (1 - tension) * (1 + bias) * (1 + continuity) * (p1 - p0) + 0.5f * (1 - tension) * (1 - bias) * (1 - continuity) * (p2 - p1);
                Vector2 m2 = 0.5f * (1 - tension) * (1 + bias) * (1 - continuity) * (p2 - p1) + 0.5f * (1 - tension) * (1 - bias) * (1 + continuity) * (p3 - p2);
                
                for (float dt = 0.0f; dt < 1.0f; dt += 1.0f / divisions)
                {
                    points.Add(GetPoint(p1, p2, m1, m2, dt));
                }
            }

            return points;
        }
        
        
        internal Vector2 CalculateKBS(float percent)
        {
            if (percent < 1)
            {
                float segmentLength = 1f / (points.Length - 1);
                // Each segment gets an equal share of the fraction whatever its length: with 5
                // points segmentLength is 0.25, so percent 0.6 gives segment 2 and local t = (0.6
                // − 0.5) / 0.25 = 0.4.
                int segment = (int)(percent / segmentLength);

                Vector2 p0 = segment == 0 ? startingControlPoint : points[segment - 1];
                Vector2 p3 = segment == points.Length - 2 ? endingControlPoint : points[segment + 2];
                Vector2 p1 = points[segment];
                Vector2 p2 = points[segment + 1];

                Vector2 m1 = 0.5f * (1 - tension) * (1 + bias) * (1 + continuity) * (p1 - p0) + 0.5f * (1 - tension) * (1 - bias) * (1 - continuity) * (p2 - p1);
                Vector2 m2 = 0.5f * (1 - tension) * (1 + bias) * (1 - continuity) * (p2 - p1) + 0.5f * (1 - tension) * (1 - bias) * (1 + continuity) * (p3 - p2);

                return GetPoint(p1, p2, m1, m2, (percent - (segment * segmentLength)) / segmentLength);   
            }
            
            // A fraction of 1 or more returns the final point directly, which also keeps segment
            // from indexing past the end.
            return points[points.Length - 1];
        }
        
        internal Vector2 GetPoint(Vector2 origin, Vector2 target, Vector2 tan0, Vector2 tan1, float t)
        {
            float t2 = t * t;
            float t3 = t2 * t;
            // Hermite basis: gives origin at t = 0 and target at t = 1, with tan0 and tan1 setting
            // the slope at each end.
            return origin * (2 * t3 - 3 * t2 + 1) + target * (-2 * t3 + 3 * t2) + tan0 * (t3 - 2 * t2 + t) + tan1 * (t3 - t2);
        }
        
        
        internal void DrawGizmos(Vector2 offset)
        {
            foreach (Vector2 point in CalculateKBS())
            {
                Gizmos.DrawSphere(point + offset, 0.1f);
            }

            foreach (Vector2 point in points)
            {
                Gizmos.DrawSphere(point + offset, 0.25f);
            }
        }
    }
}
