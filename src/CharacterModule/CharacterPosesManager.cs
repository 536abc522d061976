/*
 * Switches a character between three stored poses by handing the matching Pose to the child
 * Skeleton's RestorePose, and mirrors the character by rotating that skeleton. The skeleton is
 * looked up once in Awake, so both methods depend on it having been found then.
 */
using UnityEngine;

namespace CharacterModule
{
    public class CharacterPosesManager : MonoBehaviour
    {
        [SerializeField] private Pose _idlePose;
        [SerializeField] private Pose _twoHandedPose;
        [SerializeField] private Pose _oneHandedPose;

        private Skeleton _characterSkeleton;

        private void Awake()
        {
            _characterSkeleton = gameObject.GetComponentInChildren<Skeleton>();
        }

        public void FlipCharacter(bool right)
        {
            // Facing right uses no rotation; facing left turns the skeleton 180 degrees about Y,
            // which mirrors it in the 2D view. The rotation is set absolutely, so repeated calls
            // do not add up.
            var zeroRotation = right ? new Vector3(0, 0, 0) : new Vector3(0, 180, 0);

            _characterSkeleton.transform.localRotation = Quaternion.Euler(zeroRotation);
        }

        public void UpdateCharacterPose(CharacterPoseType poseType)
        {
            // A missing skeleton, an unassigned pose or an unlisted type leaves the current pose
            // as it is.
            if (_characterSkeleton != null)
            {
                switch (poseType)
                {
                    case CharacterPoseType.Idle:
                        if(_idlePose != null)
                        {
                            _characterSkeleton.RestorePose(_idlePose);
                        }
                        break;
                    case CharacterPoseType.OneHanded:
                        if (_oneHandedPose != null)
                        {
                            _characterSkeleton.RestorePose(_oneHandedPose);
                        }
                        break;
                    case CharacterPoseType.TwoHanded:
                        if (_twoHandedPose != null)
                        {
                            _characterSkeleton.RestorePose(_twoHandedPose);
                        }
                        break;

                    default:
                        break;
                }
            }
        }
    }
}
