/*
 * Holds a reference to a text used for a report.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScriptPlayTextHolder : MonoBehaviour
{
    public Text TextReport;
}
