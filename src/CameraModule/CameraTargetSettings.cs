/*
 * Serializable description of what a camera follows: one or more Transforms, a Vector3 offset, a
 * fast-target flag and a speed multiplier. Constructor overloads cover the common combinations.
 * Anything a constructor does not set keeps its default: a zero offset, a false flag, and a
 * multiplier of 1, because the field initializer runs before every constructor body.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CameraModule
{
    [Serializable]
    public class CameraTargetSettings
    {
        /// <summary>
        /// Replaced, not appended to, by every AddTarget overload and constructor.
        /// </summary>
        [SerializeField] private List<Transform> _targets;

        [SerializeField] private Vector3 _offset;

        [SerializeField] private bool _fastTarget;

        [SerializeField] private float _cameraSpeedMultiplier = 1;

        public CameraTargetSettings(Transform target)
        {
            AddTarget(target);
        }

        public CameraTargetSettings(Transform target, Vector3 offset)
        {
            AddTarget(target);

            _offset = offset;
        }

        public CameraTargetSettings(Transform target, Vector3 offset, bool fastTarget)
        {
            AddTarget(target);

            _offset = offset;

            _fastTarget = fastTarget;
        }

        public CameraTargetSettings(Transform target, Vector3 offset, bool fastTarget, float cameraSpeedMultiplier)
        {
            AddTarget(target);

            _offset = offset;

            _fastTarget = fastTarget;

            _cameraSpeedMultiplier = cameraSpeedMultiplier;
        }

        public CameraTargetSettings(Transform target1, Transform target2)
        {
            AddTarget(target1, target2);
        }

        public CameraTargetSettings(Transform target1, Transform target2, Vector3 offset)
        {
            AddTarget(target1, target2);

            _offset = offset;
        }

        public CameraTargetSettings(Transform target1, Transform target2, Vector3 offset, bool fastTarget, float cameraSpeedMultiplier)
        {
            AddTarget(target1, target2);

            _offset = offset;

            _fastTarget = fastTarget;

            _cameraSpeedMultiplier = cameraSpeedMultiplier;
        }

        public CameraTargetSettings(List<Transform> targets)
        {
            AddTarget(targets);
        }

        public CameraTargetSettings(List<Transform> targets, Vector3 offset)
        {
            AddTarget(targets);

            _offset = offset;
        }

        /// <summary>
        /// True only for two or more targets. A null list, an empty list or a single target gives
        /// false, so a list built by the two-Transform overload counts as multi-target even when
        /// both entries are the same Transform.
        /// </summary>
        public bool IsMultiTarget => _targets != null && _targets.Count > 1;

        public List<Transform> Targets => _targets;
        public Vector3 Offset => _offset;
        public bool FastTarget => _fastTarget;
        public float CameraSpeedMultiplier => _cameraSpeedMultiplier;

        /// <summary>
        /// Despite the name, each overload replaces the whole target list rather than adding to it.
        /// </summary>
        public void AddTarget(Transform target)
        {
            _targets = new List<Transform>() { target };
        }

        public void AddTarget(Transform target1, Transform target2)
        {
            _targets = new List<Transform>() { target1, target2 };
        }

        /// <summary>
        /// Stores the caller's list reference itself, so later changes the caller makes to that
        /// list show through Targets and IsMultiTarget.
        /// </summary>
        public void AddTarget(List<Transform> targets)
        {
            _targets = targets;
        }
    }
}
