/// <summary>
/// The kinds of bonus score; wallOpening is the only one declared.
/// </summary>
public enum BonusScoreType
{
    wallOpening,
}
