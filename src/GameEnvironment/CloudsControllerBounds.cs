/*
 * Width and height of the cloud spawn area; CloudsController uses half of each around its
 * position.
 */
using System;

namespace GameEnvironment
{
    [Serializable]
    public class CloudsControllerBounds
    {
        public float Width;
        public float Height;
    }
}
