/// <summary>
/// The comparison of one condition of a custom AutoFilter; None2 is the empty choice of the second
/// condition.
/// </summary>
internal enum CustomFilterOperator
{
    BeginsWith, Contains, EndsWith, EqualTo, GreaterThan, GreaterThanOrEqualTo, LessThan, LessThanOrEqualTo,
    None2, DoesNotBeginWith, DoesNotContain, DoesNotEndWith, DoesNotEqual
}
