using UnityEngine;

/// <summary>
/// A part of the map logic. MapScript calls every strategy in the order it added them.
/// </summary>
public interface IMapStrategy
{
    void OnCreate(MapScript map);

    void OnInit(MapScript map);

    void Update(MapScript map, float dt);

    void OnSetValue(MapScript map, MapValueType type, int id, float value, string str, Vector2 pos);

    void OnMouseDown(MapScript map, Vector2 pos);

    void OnMouseMove(MapScript map, Vector2 pos);

    void OnMouseUp(MapScript map, Vector2 pos);
}
