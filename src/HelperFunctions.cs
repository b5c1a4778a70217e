using UnityEngine;

public static class HelperFunctions
{
    /// <summary>
    /// Finds a descendant (or the object itself) by name, inactive ones included. When none has the
    /// name, Transform.Find answers for a direct child.
    /// </summary>
    public static GameObject GetChildGameObject(GameObject fromGameObject, string withName)
    {
        Transform[] children = fromGameObject.GetComponentsInChildren<Transform>(true);
        foreach (Transform t in children)
        {
            if (t.name == withName)
            {
                return t.gameObject;
            }
        }
        Transform child = fromGameObject.transform.Find(withName);
        return child != null ? child.gameObject : null;
    }
}
