/*
 * Holds the path settings for a projectile: which spline to follow, how long the flight lasts, how
 * progress is eased, and how the path is scaled and oriented.
 */
using UnityEngine;

namespace Projectiles
{
    [CreateAssetMenu(fileName = "NewProjPathData", menuName = "Projectiles/General Data")]
    public class ProjectileData : ScriptableObject
    {
        [SerializeField]
        internal KochanekBartelsSpline spline;
        
        [SerializeField]
        internal bool inverted;
        
        [SerializeField]
        internal float duration;

        [SerializeField] 
        internal AnimationCurve progressCurve;
        
        [SerializeField] internal bool uniformScaling = true;
        [SerializeField] internal float heightScale = 1;

        [SerializeField]
        internal bool trackDirection;
        
        public Vector2 CalculateKBS(float currTime)
        {
            // Elapsed time becomes a fraction of duration, reshaped by progressCurve; with
            // duration 2 and currTime 1 the curve is evaluated at 0.5.
            return spline.CalculateKBS(progressCurve.Evaluate(currTime / duration));
        }
    }
}
