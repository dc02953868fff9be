/*
 * Keeps, on a camera, the list of flare objects to render, and keeps it in step with flare objects
 * that are enabled and disabled. While enabled, the target subscribes to static add and remove
 * delegates that LensFlareObject calls from its own OnEnable and OnDisable. When enabled or
 * refreshed, it rebuilds the list by asking every enabled flare to add itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolvaVo.LensFlares
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class LensFlaresTarget : MonoBehaviour
    {
        /// <summary>
        /// The list is not checked for duplicates, and Remove takes out only the first match.
        /// </summary>
        private List<LensFlareObject> targets = new List<LensFlareObject>();
        
        private static Action<LensFlareObject> addTargetAction;
        private static Action<LensFlareObject> removeTargetAction;

        public List<LensFlareObject> Targets()
        {
            return targets;
        }

        public static void AddTarget(LensFlareObject target)
        {
            if (addTargetAction != null)
            {
                addTargetAction(target);
            }
        }

        private void _AddTarget(LensFlareObject target)
        {
            targets.Add(target);
        }

        /// <summary>
        /// Called back from LensFlareObject.RefreshTarget so already enabled flares join this
        /// target's list.
        /// </summary>
        public void AddExistingTarget(LensFlareObject target)
        {
            targets.Add(target);
        }

        public static void RemoveTarget(LensFlareObject target)
        {
            if (removeTargetAction != null)
            {
                removeTargetAction(target);
            }
        }

        private void _RemoveTarget(LensFlareObject target)
        {
            targets.Remove(target);
        }

        protected void RefreshTargets()
        {
            LensFlareObject.RefreshTarget(this);
        }

        void OnEnable()
        {
            DoOnEnable();
        }

        void OnDisable()
        {
            DoOnDisable();
        }

        private void DoOnEnable()
        {
            targets.Clear();

            // The list is filled from flares that are already enabled before this target
            // subscribes to the add and remove delegates, which then carry later changes.
            RefreshTargets();

            addTargetAction -= _AddTarget;
            addTargetAction += _AddTarget;

            removeTargetAction -= _RemoveTarget;
            removeTargetAction += _RemoveTarget;
        }

        private void DoOnDisable()
        {
            addTargetAction -= _AddTarget;
            removeTargetAction -= _RemoveTarget;
            
            targets.Clear();
        }

        /// <summary>
        /// Rebuilds the list from scratch from the flares enabled right now.
        /// </summary>
        public void RefreshTarget()
        {
            targets.Clear();

            RefreshTargets();
        }
    }
}
