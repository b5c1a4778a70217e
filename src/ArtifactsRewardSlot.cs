using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The reward of an artefact set: its picture and amount, and the checkmark of a completed set.
/// The amount text is in TextGroup.
/// </summary>
public class ArtifactsRewardSlot : MonoBehaviour
{
    public Image RewardImage;
    public Image CheckmarkImage;
    public Text Text;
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
