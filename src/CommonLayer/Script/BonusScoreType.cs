public enum BonusScoreType
{
    wallOpening,
}
