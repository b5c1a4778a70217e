// Stand-in for UnityEngine.UI.RectMask2D: clips its children to its rect; a child wholly outside it is not drawn and takes no pointer.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : EventSystems.UIBehaviour
    {
    }
}
