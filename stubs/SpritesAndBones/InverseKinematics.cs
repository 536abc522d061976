// Stand-in for the sprites-and-bones rig's InverseKinematics: the IK component of a bone, switched on and off only.
using UnityEngine;

public class InverseKinematics : MonoBehaviour
{
}
