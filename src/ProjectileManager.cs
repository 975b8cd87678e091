/*
 * Keeps one scene-wide instance that steps every registered projectile once per frame with
 * Time.deltaTime and passes each the completion callback stored when it was registered. A global
 * pause stops all stepping. Every static method goes through Instance, so Awake must have run
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Projectiles
{
    public class ProjectileManager : MonoBehaviour
    {
        public static ProjectileManager Instance;
        private Dictionary<Projectile, Action> _projectiles = new Dictionary<Projectile, Action>();
        private bool _paused;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // Removes only this component, not its GameObject, leaving the first instance in
                // use.
                Destroy(this);
            }
        }

        private void Update()
        {
            if (!_paused)
            {
                Progress(Time.deltaTime);
            }
        }

        public static void Pause()
        {
            Instance._paused = true;
        }

        public static void UnPause()
        {
            Instance._paused = false;
        }

        public static void RegisterProjectile(Projectile projectile, Action action = null)
        {
            if (!Instance._projectiles.ContainsKey(projectile))
            {
                Instance._projectiles.Add(projectile, action);
            }
            else
            {
                // The callback from the first registration is kept.
                Debug.LogWarning("Attempted to register duplicate projectile");
            }
        }
        
        public static void DeregisterProjectile(Projectile projectile)
        {
            Instance._projectiles.Remove(projectile);
        }

        public static void Progress(float deltaTime)
        {
            foreach (Projectile projectile in Instance._projectiles.Keys)
            {
                projectile.Progress(deltaTime, Instance._projectiles[projectile]);
            }
        }
    }
}
