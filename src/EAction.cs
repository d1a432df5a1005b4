/// <summary>
/// The farm actions a PlantAgent's behaviour tree reacts to (sent with the "ActionTask" event).
/// </summary>
public enum EAction
{
    Axis,
    Water,
}
