using UnityEngine;

/// <summary>
/// The artefacts window's background. SetText is its "sets completed" text.
/// </summary>
public class ArtifactsFonScript : MonoBehaviour
{
    public GameObject SetText;

    /// <summary>
    /// Moves SetText up to the window, keeping its world position, so it draws above the sets.
    /// </summary>
    public void MoveText()
    {
        SetText.transform.SetParent(transform.parent, true);
        SetText.transform.SetAsLastSibling();
    }
}
