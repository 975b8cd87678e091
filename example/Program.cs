/*
 * Flies one projectile on the console: builds a four-knot spline and a one-second linear flight,
 * wakes a manager, fires at a target that the command line may replace, then fakes frames through
 * the manager and prints position and facing until the projectile reports done.
 */
using System.Globalization;
using UnityEngine;

namespace Projectiles.Example
{
    /// <summary>
    /// Plays the engine's part: loads the two assets, creates the components, sends them their
    /// messages and prints the flight.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var spline = new KochanekBartelsSpline
            {
                startingControlPoint = new Vector2(-2, -2),
                points = new[] { new Vector2(0, 0), new Vector2(2, 2), new Vector2(4, 2), new Vector2(6, 0) },
                endingControlPoint = new Vector2(8, -2),
            };
            var data = new ProjectileData
            {
                spline = spline,
                duration = 1,
                progressCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)),
                trackDirection = true,
            };
            var target = new Vector3(10, 0, 0);
            // Only exactly two arguments replace the target, as x and y parsed with the invariant
            // culture so a decimal point reads the same in any locale; unparsable text throws
            // FormatException.
            if (args.Length == 2)
            {
                target = new Vector3(float.Parse(args[0], CultureInfo.InvariantCulture), float.Parse(args[1], CultureInfo.InvariantCulture), 0);
            }

            var manager = new ProjectileManager();
            manager.SendMessage("Awake");
            var projectile = new Projectile();
            projectile.Initialize(target, data);
            ProjectileManager.RegisterProjectile(projectile, () => Debug.Log("Arrived at " + projectile.transform.position));

            projectile.SendMessage("Start");
            while (!projectile.IsDone)
            {
                // Each pass fakes a 0.1 s frame before the manager's Update; the loop ends only
                // when IsDone turns true.
                Time.deltaTime = 0.1f;
                manager.SendMessage("Update");
                Debug.Log($"Position {projectile.transform.position}, facing {projectile.transform.right}");
            }

            projectile.SendMessage("OnDrawGizmos");
            Object.Destroy(projectile);
        }
    }
}
