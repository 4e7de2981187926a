// Stand-in for Advanced FPS Counter (CodeStage.AdvancedFPSCounter.AFPSCounter): only the component
// type, which MainController names as a field type.
using UnityEngine;

namespace CodeStage.AdvancedFPSCounter
{
    public class AFPSCounter : MonoBehaviour
    {
    }
}
