/*
 * Checks projectile flights by firing a shared arc, faking frames through the manager, and
 * comparing x and y positions, facing and printed text. Console output, ProjectileManager.Instance
 * and Time.deltaTime are static, so the assembly runs one test at a time. Each test instance
 * redirects the console and installs its own manager before it fires anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Projectiles.Tests
{
    public class ProjectileTests
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly ProjectileManager _manager = new ProjectileManager();

        /// <summary>
        /// xUnit builds a new instance per test. Instance is cleared first because a later Awake
        /// keeps an existing manager, as the registry test asserts.
        /// </summary>
        public ProjectileTests()
        {
            Console.SetOut(_output);
            ProjectileManager.Instance = null;
            _manager.SendMessage("Awake");
        }

        /// <summary>
        /// Knots (1, 0), (4, 3) and (7, 0) give a chord 6 long along +x with a peak 3 above it,
        /// flown in one second at linear progress.
        /// </summary>
        private static ProjectileData Arc()
        {
            var spline = new KochanekBartelsSpline
            {
                startingControlPoint = new Vector2(-2, -3),
                points = new[] { new Vector2(1, 0), new Vector2(4, 3), new Vector2(7, 0) },
                endingControlPoint = new Vector2(10, -3),
            };
            return new ProjectileData { spline = spline, duration = 1, progressCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1)) };
        }

        /// <summary>
        /// The position is set before Initialize and Start so the flight begins there.
        /// </summary>
        private static Projectile Fire(Vector3 from, Vector3 target, ProjectileData data, Action arrived = null)
        {
            var projectile = new Projectile();
            projectile.transform.position = from;
            projectile.Initialize(target, data);
            ProjectileManager.RegisterProjectile(projectile, arrived);
            projectile.SendMessage("Start");
            return projectile;
        }

        /// <summary>
        /// Sets the frame time, then sends Update to the manager rather than to the projectile.
        /// </summary>
        private Vector3 Frame(Projectile projectile, float deltaTime)
        {
            Time.deltaTime = deltaTime;
            _manager.SendMessage("Update");
            return projectile.transform.position;
        }

        private static void AssertAt(float x, float y, Vector3 position)
        {
            // Tolerance is 1e-4 per axis; z is not checked.
            Assert.Equal(x, position.x, 1e-4);
            Assert.Equal(y, position.y, 1e-4);
        }

        [Fact]
        public void FlightReachesTargetAtDurationThroughFittedSplineAndCallsBackOnce()
        {
            int arrivals = 0;
            // The chord (1, 1) to (13, 1) is twice the arc's, so offsets double: the knot (4, 3)
            // lies (3, 3) from the first knot, giving (7, 7) at half time, and the arc point (2.5,
            // 1.875) gives (4, 4.75).
            Projectile projectile = Fire(new Vector3(1, 1, 0), new Vector3(13, 1, 0), Arc(), () => arrivals++);

            AssertAt(4, 4.75f, Frame(projectile, 0.25f));
            AssertAt(7, 7, Frame(projectile, 0.25f));
            // At 0.75 s the flight is unfinished and has not called back; later frames hold it at
            // the target with one callback.
            Frame(projectile, 0.25f);
            Assert.False(projectile.IsDone);
            Assert.Equal(0, arrivals);
            AssertAt(13, 1, Frame(projectile, 0.25f));
            AssertAt(13, 1, Frame(projectile, 0.25f));
            Assert.True(projectile.IsDone);
            Assert.Equal(1, arrivals);
        }

        [Fact]
        public void PathIsFittedToTheTarget()
        {
            Vector3 origin = new Vector3(0, 0, 0);
            Vector3 left = new Vector3(-12, 0, 0);
            // An upward target turns the chord 90 degrees, so the doubled offset (6, 6) becomes
            // (-6, 6).
            AssertAt(-6, 6, Frame(Fire(origin, new Vector3(0, 12, 0), Arc()), 0.5f));

            Projectile leftward = Fire(origin, left, Arc());
            // The first leftward flight expects (-6, 6). After re-aiming with Initialize(target)
            // and Start, the same projectile expects (-6, -6), ends on (-12, 0), and prints
            // "Opposites".
            AssertAt(-6, 6, Frame(leftward, 0.5f));
            leftward.transform.position = origin;
            leftward.Initialize(left);
            leftward.Start();
            AssertAt(-6, -6, Frame(leftward, 0.5f));
            AssertAt(-12, 0, Frame(leftward, 0.5f));
            Assert.Contains("Opposites", _output.ToString());

            ProjectileData inverted = Arc();
            inverted.inverted = true;
            // Inverted mirrors the arc across the chord, so (6, 6) becomes (6, -6).
            AssertAt(6, -6, Frame(Fire(origin, new Vector3(12, 0, 0), inverted), 0.5f));

            ProjectileData flat = Arc();
            flat.uniformScaling = false;
            flat.heightScale = 0.5f;
            // Without uniform scaling, x still doubles with the chord, but the height of 3 is
            // scaled by heightScale alone, giving 1.5.
            AssertAt(6, 1.5f, Frame(Fire(origin, new Vector3(12, 0, 0), flat), 0.5f));
        }

        [Theory]
        [InlineData(1, 10, -6, 7, -1)]
        [InlineData(1, 5, -3, 3.5f, -0.5f)]
        [InlineData(-1, 10, 6, 7, 1)]
        public void FiringAlongTheChordStaysOnThePath(float mirror, float targetX, float targetY, float halfX, float halfY)
        {
            // The chord runs from (0, 0) to (5, -3), mirrored in x when mirror is -1. Each target
            // lies on the chord's line, so the middle knot (3.5, -0.5) doubles to (7, -1). With
            // the mirror, it is turned half round and doubled to (7, 1).
            ProjectileData data = Arc();
            data.spline.startingControlPoint = new Vector2(-1 * mirror, -1);
            data.spline.points = new[] { new Vector2(0, 0), new Vector2(3.5f * mirror, -0.5f), new Vector2(5 * mirror, -3) };
            data.spline.endingControlPoint = new Vector2(6 * mirror, -4);
            Projectile projectile = Fire(new Vector3(0, 0, 0), new Vector3(targetX, targetY, 0), data);

            AssertAt(halfX, halfY, Frame(projectile, 0.5f));
            AssertAt(targetX, targetY, Frame(projectile, 0.5f));
        }

        [Theory]
        [InlineData(0, 0, 0, 1.875f, 1.875f)]
        [InlineData(1, 0, 0, 1.5f, 1.5f)]
        [InlineData(0, 0.5f, 0, 1.6875f, 2.0625f)]
        [InlineData(0, 0, 0.5f, 2.0625f, 2.0625f)]
        public void KnotsTensionBiasAndContinuityShapeThePath(float tension, float bias, float continuity, float firstHeight, float secondHeight)
        {
            // With all three at 0, the standard tangents at the first segment's ends are (3, 3)
            // and (3, 0), and at the segment's middle y = 0.125 * 3 + 0.5 * 3 = 1.875. Tension 1
            // zeroes both tangents and leaves the chord midpoint, 1.5.
            KochanekBartelsSpline spline = Arc().spline;
            spline.tension = tension;
            spline.bias = bias;
            spline.continuity = continuity;

            AssertAt(2.5f, firstHeight, spline.CalculateKBS(0.25f));
            AssertAt(5.5f, secondHeight, spline.CalculateKBS(0.75f));
        }

        [Fact]
        public void KnotsBoundSegmentsAndProgressCurveReshapesTime()
        {
            ProjectileData held = Arc();
            // Three knots split t evenly: 0.5 is the middle knot, 1 is the last, and t past 1
            // holds the last.
            AssertAt(4, 3, held.spline.CalculateKBS(0.5f));
            AssertAt(7, 0, held.spline.CalculateKBS(1f));
            AssertAt(7, 0, held.spline.CalculateKBS(1.25f));
            // A curve stuck at 0 keeps progress at the start, so the projectile is still at (1, 1)
            // after half the flight.
            held.progressCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));

            AssertAt(1, 1, Frame(Fire(new Vector3(1, 1, 0), new Vector3(13, 1, 0), held), 0.5f));
        }

        [Fact]
        public void FacingTurnsTowardTheStepOnlyWhenTracked()
        {
            ProjectileData tracked = Arc();
            tracked.trackDirection = true;
            Projectile turning = Fire(new Vector3(0, 0, 0), new Vector3(0, 12, 0), tracked);
            Projectile still = Fire(new Vector3(0, 0, 0), new Vector3(0, 12, 0), Arc());

            // One tracked step must turn the facing mostly up, with y above 0.9. The untracked
            // projectile keeps the stub's initial right, (1, 0).
            Frame(turning, 0.25f);
            Assert.True(turning.transform.right.y > 0.9f);
            AssertAt(1, 0, still.transform.right);
        }

        [Fact]
        public void PauseStopStartAndManagerPauseControlTheFlight()
        {
            Projectile projectile = Fire(new Vector3(1, 1, 0), new Vector3(13, 1, 0), Arc());
            Frame(projectile, 0.25f);

            projectile.Pause();
            AssertAt(4, 4.75f, Frame(projectile, 0.25f));
            projectile.Unpause();
            AssertAt(7, 7, Frame(projectile, 0.25f));

            // Stop leaves the projectile where it is but rewinds its clock, so after Unpause one
            // quarter-second puts it back at (4, 4.75).
            projectile.Stop();
            AssertAt(7, 7, Frame(projectile, 0.25f));
            projectile.Unpause();
            AssertAt(4, 4.75f, Frame(projectile, 0.25f));

            ProjectileManager.Pause();
            AssertAt(4, 4.75f, Frame(projectile, 0.25f));
            ProjectileManager.UnPause();
            AssertAt(7, 7, Frame(projectile, 0.25f));
            // Start also rewinds. Landing at (4, 4.75) shows that the path is still anchored at
            // (1, 1), not at the current (7, 7).
            projectile.Start();
            AssertAt(4, 4.75f, Frame(projectile, 0.25f));
        }

        [Fact]
        public void RegistryKeepsFirstCallbackDropsDestroyedAndOneManager()
        {
            var calls = new List<string>();
            Projectile projectile = Fire(new Vector3(0, 0, 0), new Vector3(12, 0, 0), Arc(), () => calls.Add("first"));
            // A repeat registration logs a warning and keeps the first callback. The destroyed
            // projectile is not moved by the frame and stays at (1, 1).
            ProjectileManager.RegisterProjectile(projectile, () => calls.Add("second"));
            Projectile destroyed = Fire(new Vector3(1, 1, 0), new Vector3(13, 1, 0), Arc());
            UnityEngine.Object.Destroy(destroyed);

            Frame(projectile, 1);
            Assert.Equal(new[] { "first" }, calls);
            Assert.Contains("Warning: Attempted to register duplicate projectile", _output.ToString());
            AssertAt(1, 1, destroyed.transform.position);

            // A second manager's Awake leaves Instance unchanged.
            new ProjectileManager().SendMessage("Awake");
            Assert.Same(_manager, ProjectileManager.Instance);
        }

        [Fact]
        public void GizmosPreviewThePathAtTheProjectile()
        {
            // The preview is the raw arc shifted by (5, 5), not fitted to the target. The knots
            // give the three 0.25 spheres at (6, 5), (9, 8) and (12, 5), beside 20 spheres of
            // radius 0.1.
            Projectile projectile = Fire(new Vector3(5, 5, 0), new Vector3(17, 5, 0), Arc());

            projectile.SendMessage("OnDrawGizmos");
            string[] spheres = _output.ToString().Split('\n').Where(line => line.StartsWith("Sphere at")).ToArray();
            Assert.Equal(20, spheres.Count(line => line.Contains("radius 0.1")));
            Assert.Equal(new[] { "Sphere at (6.00, 5.00, 0.00), radius 0.25", "Sphere at (9.00, 8.00, 0.00), radius 0.25", "Sphere at (12.00, 5.00, 0.00), radius 0.25" },
                spheres.Where(line => line.EndsWith("radius 0.25")));
            Assert.StartsWith("Sphere at (6.00, 5.00, 0.00)", spheres[0]);
        }
    }
}
