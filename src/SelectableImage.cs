using UnityEngine;
using UnityEngine.UI;


public class SelectableImage : MonoBehaviour
{
    /// <summary>
    /// Writes a log line on each render callback.
    /// </summary>
    Material material;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination) {
        Debug.Log("grad1");
    }
}
