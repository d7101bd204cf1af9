/*
 * Keeps a list of boost prefabs that carry an IBoost component and tracks one pending boost
 * instance in _currentActive. Init finds a prefab by ID, cancels any pending instance, then clones
 * the prefab and initializes the clone. Activate fires the clone at a point snapped to the NavMesh
 * and releases it, while Terminate cancels it. Each of these raises the matching UnityEventBoost
 * when it acts on an instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace TDCore
{
    public partial class BoostsManager : NullableSingleton<BoostsManager>
    {
        [Header("Runtime")]
        [SerializeField] private IBoost _currentActive;

        public UnityEventBoost OnBoostInit;
        public UnityEventBoost OnBoostActivate;
        public UnityEventBoost OnBoostTerminate;

        private List<IBoost> _boosts;

        /// <summary>
        /// The events and lists are created up front so Find and the Invoke calls do not meet null
        /// before FixLists has run.
        /// </summary>
        public BoostsManager()
        {
            OnBoostInit = new UnityEventBoost();
            OnBoostActivate = new UnityEventBoost();
            OnBoostTerminate = new UnityEventBoost();
            _boostsPrefabs = new List<GameObject>();
            _boosts = new List<IBoost>();
        }

        private void Start()
        {
            FixLists();
        }

        private void OnValidate()
        {
            FixLists();
        }

        /// <summary>
        /// Running from both Start and OnValidate keeps _boosts, rebuilt in list order, in step
        /// with inspector edits to the prefab list.
        /// </summary>
        private void FixLists()
        {
            _boostsPrefabs.RemoveAll(RemoveIfNotIBoost);
            _boosts = _boostsPrefabs.ConvertAll(go => go.GetComponent<IBoost>());
        }

        //A reference to a class that fits a given ID
        public IBoost Find(string buffID)
        {
            // A duplicate ID hides later entries because the first match wins, and an unknown ID
            // yields null.
            return _boosts.Find(b => string.Equals(b.BoostID, buffID));
        }

        //Query if this class is ready to be used
        public bool CanUse(string buffID)
        {
            var boost = Find(buffID);
            if (boost == null)
            {
                return false;
            }

            return boost.BoostCanUse;
        }

        //Create a boost instance and return its reference
        private IBoost Create(string buffID)
        {
            var boost = Find(buffID);
            if (boost == null)
            {
                return null;
            }

            // The prefab's whole GameObject is cloned, so the registered prefab itself is never
            // initialized or activated.
            var go = Instantiate(boost.gameObject);
            _currentActive = go.GetComponent<IBoost>();
            return _currentActive;
        }

        //Create and initialize boost configuration
        public IBoost Init(string buffID)
        {
            var boost = Find(buffID);
            if (boost == null)
            {
                return null;
            }

            if (!boost.BoostCanUse)
            {
                return null;
            }

            //If there was an active boost, it needs to be canceled
            if (_currentActive != null)
            {
                // The live ID always matches, so the old pending boost is cancelled and
                // OnBoostTerminate fires before the new clone exists.
                Terminate(_currentActive.BoostID);
            }

            Create(buffID);
            // A clone whose BoostInit fails is terminated and dropped without raising any event.
            if (_currentActive != null && !_currentActive.BoostInit())
            {
                _currentActive.BoostTerminate();
                _currentActive = null;
                return null;
            }

            OnBoostInit.Invoke(_currentActive);
            return _currentActive;
        }

        //Activate the configured boost
        public bool Activate(Vector3 atPosition)
        {
            if (_currentActive == null || _currentActive.gameObject == null)
            {
                return false;
            }

            // Using an unlimited radius snaps the target to the nearest NavMesh point in any area.
            // The raw position is used only when no point is found.
            var retVal = _currentActive.BoostActivate(
              (NavMesh.SamplePosition(atPosition, out var hit, float.MaxValue, NavMesh.AllAreas))
                ? hit.position
                : atPosition
            );

            // OnBoostActivate fires whatever BoostActivate returned. Clearing the reference
            // afterwards means a later Init or Terminate no longer cancels this boost.
            OnBoostActivate.Invoke(_currentActive);
            _currentActive = null;
            return retVal;
        }

        //Cancel the active boost if no ID is given or the ID matches it
        public void Terminate(string buffID = "")
        {
            if (_currentActive != null)
            {
                // Terminate() with no ID cancels any pending boost, while Terminate("fire") acts
                // only if the pending ID is "fire".
                if (string.IsNullOrEmpty(buffID) || string.Equals(buffID, _currentActive.BoostID))
                {
                    _currentActive.BoostTerminate();
                    OnBoostTerminate.Invoke(_currentActive);
                    _currentActive = null;
                }
            }
        }

        /// <summary>
        /// Returns true when an entry should be removed: a null or destroyed entry, or a GameObject
        /// without an IBoost component.
        /// </summary>
        private static bool RemoveIfNotIBoost(GameObject go)
        {
            if (go == null)
            {
                return true;
            }

            var boost = go.GetComponent<IBoost>();
            if (boost != null)
            {
                return false;
            }

            Debug.Log(typeof(BoostsManager) + ": remove " + go.name + " from list. Reason: not implemented " + typeof(IBoost));
            return true;
        }
    }
}
