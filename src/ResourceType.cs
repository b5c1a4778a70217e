/// <summary>
/// Resources in chip order (chip type - 1): the resource event type and the chip upgrades use the
/// same values.
/// </summary>
public enum ResourceType
{
    Food,
    Wood,
    Stone,
    Powerup,
    Shield
}
