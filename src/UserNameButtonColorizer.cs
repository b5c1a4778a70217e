using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colours the label ("Text" child) of a button: full white while active, half transparent while
/// not.
/// </summary>
public class UserNameButtonColorizer : MonoBehaviour
{
    public Color ActiveColor = new Color(1f, 1f, 1f, 1f);
    public Color InactiveColor = new Color(1f, 1f, 1f, 0.5f);

    public void Activate()
    {
        transform.Find("Text").GetComponent<Text>().color = ActiveColor;
    }

    public void Deactivate()
    {
        transform.Find("Text").GetComponent<Text>().color = InactiveColor;
    }
}
