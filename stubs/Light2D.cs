// Stand-in for URP's Light2D (only its enabled flag; nothing is lit) and for the
// UnityEngine.Playables namespace, which the game names but does not use.
namespace UnityEngine.Rendering.Universal
{
    public class Light2D : MonoBehaviour { }
}

namespace UnityEngine.Playables
{
    /// <summary>Placeholder so that the namespace exists.</summary>
    public enum PlayState { Paused, Playing }
}
