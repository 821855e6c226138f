public enum Layer
{
    menuGame,
}
