/*
 * Moves a GameObject along a spline-shaped path that is stretched and turned to run from its
 * position to a target over a set duration. Initialize fixes the start point and the rotation and
 * scale that map the spline's start-to-end chord onto the start-to-target line, then leaves the
 * projectile paused. Start or Unpause lets Progress, called each frame by ProjectileManager,
 * advance time and place the transform until the duration elapses.
 */
using System;
using UnityEngine;

namespace Projectiles
{
    public class Projectile : MonoBehaviour
    {
        [SerializeField] 
        private ProjectileData _data;

        public bool paused = true;
        private float _currTime;
        private Vector3 _startPosition;
        private Vector3 _endPosition;
        private Vector2 _cachedOffset;
        private Vector2 _cachedScale;
        private Quaternion _rotation;

        public bool IsDone => _currTime / _data.duration >= 1;
        public float Duration => _data.duration;

        /// <summary>
        /// Unity also calls this as the Start message before the first frame, so the projectile
        /// restarts and unpauses at that point.
        /// </summary>
        public void Start()
        {
            Reset();
            paused = false;
        }

        public void Stop()
        {
            Reset();
            paused = true;
        }
        
        public void Pause()
        {
            paused = true;
        }

        public void Unpause()
        {
            paused = false;
        }

        public void Reset()
        {
            _currTime = 0;
        }
        
        internal void Progress(float deltaTime, Action action)
        {   
            // Once IsDone is true this guard blocks further steps, so the callback below fires
            // only on the step that finishes the path.
            if (!paused && !IsDone)
            {
                _currTime += deltaTime;

                // Subtracting the spline's first point makes the path begin at the local origin,
                // so step zero lands on _startPosition.
                Vector2 kbs = _data.CalculateKBS(_currTime) - _cachedOffset;
                
                Vector2 scaledKBS = Vector2.Scale(kbs, _cachedScale);

                Vector3 newPos = _startPosition + _rotation * scaledKBS;
                
                if (_data.trackDirection)
                {
                    transform.right = Vector3.Slerp(transform.right, newPos - transform.position, 0.8f);
                }
                
                transform.position = newPos;
                
                if (IsDone)
                {
                    action?.Invoke();
                }
            }
        }
        
        public void Initialize(Vector3 target)
        {
            _startPosition = transform.position;
            _endPosition = target;
            _cachedOffset = _data.spline.CalculateKBS(0);

            Vector2 maxRawKbs = _data.spline.CalculateKBS(1);

            var targetVector = (Vector2) (_endPosition - _startPosition).normalized;
            var kbsVector = (maxRawKbs - _cachedOffset).normalized;
            
            // Clamped, as rounding can take the dot product slightly past ±1 and Acos would give NaN.
            var angle = Mathf.Acos(Mathf.Clamp(Vector2.Dot(targetVector, kbsVector), -1, 1));
            
            Vector3 cross;
            // The cross product of opposite vectors is zero and cannot be normalized, so the 180°
            // turn uses the z axis instead.
            if (targetVector == -kbsVector)
            {
                Debug.Log("Opposites");
                cross = new Vector3(0, 0, -1);
            }
            else
            {
                cross = Vector3.Cross(kbsVector, targetVector).normalized;
            }
            
            // Builds the quaternion from axis and angle: a chord along +x and a target along +y
            // give angle π/2 and axis (0, 0, 1), so the result is (0, 0, sin 45°, cos 45°), a 90°
            // turn about z.
            cross *= Mathf.Sin(angle / 2.0f);
            
            _rotation = new Quaternion(cross.x, cross.y, cross.z, Mathf.Cos(angle / 2.0f));
            
            paused = true;

            if (_data.uniformScaling)
            {
                // Target distance over chord length: a target 10 units away with a 5-unit chord
                // gives a scale of 2 on both axes.
                _cachedScale = Vector2.one * ((_endPosition - _startPosition).magnitude / (maxRawKbs - _cachedOffset).magnitude);

                if (_data.inverted)
                {
                    _cachedScale.Set(_cachedScale.x, -1 *_cachedScale.y);
                }
            }
            else 
            {
                _cachedScale = new Vector2((_endPosition - _startPosition).magnitude / (maxRawKbs - _cachedOffset).magnitude, _data.heightScale);
            }
        }

        public void Initialize(Vector3 target, ProjectileData pathData)
        {
            _data = pathData;
            Initialize(target);

            // Mirrors the path across its chord when the target lies to the left; together with
            // inverted the two flips cancel.
            if (_data.uniformScaling && _startPosition.x > _endPosition.x)
            {
                _cachedScale.Set(_cachedScale.x, -1 * _cachedScale.y);
            }
        }

        private void OnDrawGizmos()
        {
            _data.spline.DrawGizmos(transform.position);
        }

        private void OnDestroy()
        {
            ProjectileManager.DeregisterProjectile(this);
        }
    }
}
