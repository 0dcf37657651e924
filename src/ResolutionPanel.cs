using UnityEngine;

/// <summary>
/// Empty behaviour. MineSet attaches ResolutionAndAudioEffectSet to the resolution tab instead.
/// </summary>
public class ResolutionPanel : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
