using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One required item of an artefact set: its silhouette, picture, count badge, share button and
/// name popup. The count texts are in TextGroup.
/// </summary>
public class ArtifactsRequireddSlot : MonoBehaviour
{
    public Image SilhouetteImage;
    public Image ItemImage;
    public Image CountBackImage;
    public Text CountText;
    public Button FBShareButton;
    public PopupTrigger PopupTrigger;
    public CanvasGroup TextGroup;

    /// <summary>
    /// Moves TextGroup up beside the set, under the set's parent, keeping its world position, so
    /// it draws above the sibling sets.
    /// </summary>
    public void MoveText()
    {
        Transform text = TextGroup.transform;
        text.SetParent(transform.parent.parent, true);
        text.SetAsLastSibling();
    }
}
