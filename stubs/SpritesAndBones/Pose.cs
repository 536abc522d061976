// Stand-in for the sprites-and-bones rig's Pose: an asset holding the local position and rotation of named bones.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Pose : ScriptableObject
{
    [Serializable]
    public class BoneValue
    {
        public string name;
        public Vector3 localPosition;
        public Quaternion localRotation;
    }

    public List<BoneValue> bones = new List<BoneValue>();
}
