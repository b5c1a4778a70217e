using UnityEngine;

/// <summary>
/// The tutor form's content: each tutorial id has its own prefab (texts, pictures), shown one at a
/// time. Also makes the tutorial arrows.
/// </summary>
public class Tutor : MonoBehaviour
{
    private const float CHANGE_SPEED = 0.3f;

    private GameObject _content;

    /// <summary>
    /// A UI arrow for a target on a canvas, otherwise a sprite arrow for the map or the board. The
    /// caller places it and calls ShowArrow.
    /// </summary>
    public static ArrowScript CreateArrow(bool isUI, Transform parent)
    {
        string path = isUI ? "Prefabs/UI/tutor/ArrowUI" : "Prefabs/UI/tutor/Arrow";
        GameObject arrow = (GameObject)Instantiate(Resources.Load(path));
        arrow.transform.SetParent(parent, false);
        arrow.transform.SetAsLastSibling();
        return arrow.GetComponent<ArrowScript>();
    }

    /// <summary>
    /// Replaces the shown tutorial with the one of this id. Forced, it shows at once; otherwise it
    /// fades in.
    /// </summary>
    public void ShowData(string id, bool force)
    {
        if (_content != null)
        {
            Destroy(_content);
        }
        _content = (GameObject)Instantiate(Resources.Load("Prefabs/UI/tutor/tutor_" + id));
        _content.name = "tutor_" + id;
        _content.transform.SetParent(transform, false);

        CanvasGroup group = GetComponent<CanvasGroup>();
        LeanTween.cancel(gameObject);
        if (force)
        {
            group.alpha = 1f;
        }
        else
        {
            group.alpha = 0f;
            Helpers.FadeInCanvasGroup(gameObject, group, CHANGE_SPEED);
        }
    }
}
