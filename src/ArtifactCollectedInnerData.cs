/*
 * Fills the panel shown when an artifact is collected: its name and icon, then the first set in
 * XMLartifactSetsData that lists it, with that set's name and completion. Returns the set id, or
 * an empty string when no set lists the artifact. In that case the set texts keep whatever they
 * showed before.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArtifactCollectedInnerData : MonoBehaviour
{
    public Text AArtifactNameText;
    public Text ASetNameText;
    public Text ACompletionText;
    public Image ArewardImage;

    public string Init(GameData.ItemType artifact)
    {
        AArtifactNameText.text = Localer.GetText(artifact.ToString());
        ArewardImage.sprite = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas("art/items/items_atlas", artifact + ".png");

        ArewardImage.SetNativeSize();
        foreach (var kvp in GameManager.Instance.GameData.XMLartifactSetsData)
        {
            var set = kvp.Value;
            for (int i = 0; i < set.RequiredItems.Count; i++)
            {
                if (set.RequiredItems[i] == artifact)
                {
                    ASetNameText.text = Localer.GetText("SetName").Replace("{0}", Localer.GetText(set.Id));
                    int completed = 0;
                    for (int j = 0; j < set.RequiredItems.Count; j++)
                    {
                        if (GameManager.Instance.Settings.User.GetArtifactsCount(set.RequiredItems[j]) > 0)
                        {
                            completed++;
                        }
                        else if (set.RequiredItems[j] == artifact)
                        {
                            completed++;
                        }
                    }
                    ACompletionText.text = Localer.GetText("SetCompletion").Replace("{0}", completed + "/" + set.RequiredItems.Count);

                    return set.Id;
                }
            }

        }
        return string.Empty;
    }
}
