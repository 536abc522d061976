/*
 * A MonoBehaviour whose Start and Update callbacks have no body.
 */
using UnityEngine;

public class TournamentFinishedHelper : MonoBehaviour
{
    void Start()
    {
        
    }
    
    void Update()
    {
        
    }
}
