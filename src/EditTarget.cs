/// <summary>
/// What a pointer interaction is aimed at. The pointer's event record (唶 in _.cs, not yet in the
/// build) is its body; until it joins, only whether the interaction is under way is known.
/// </summary>
internal abstract class EditTarget
{
    internal abstract bool IsActive();
}
