/*
 * A concrete AudioManager with no additions, so it can be attached as a component.
 */
using UnityEngine;

namespace Scripts.Audio
{
    public class MusicManager : AudioManager
    {
    }
}
