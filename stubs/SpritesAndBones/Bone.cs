// Stand-in for the sprites-and-bones rig's Bone: one bone of a Skeleton.
using UnityEngine;

public class Bone : MonoBehaviour
{
    // The bone's length.
    public float length = 1f;
}
