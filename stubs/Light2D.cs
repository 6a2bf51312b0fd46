// Stand-in for URP's Light2D (only its enabled flag; nothing is lit).
namespace UnityEngine.Rendering.Universal
{
    public class Light2D : MonoBehaviour { }
}
