// Stand-in for the Amazon GameCircle SDK's GameCircleManager, the component that receives the
// SDK's native callbacks. The stand-in's GameCircle (SA_AmazonGameCircleManager) answers at
// once, so the component only has to exist for the game to add it.
using UnityEngine;

public class GameCircleManager : MonoBehaviour
{
}
