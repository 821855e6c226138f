/// <summary>
/// Index into LayerTransitioner.layers for switchLayer; menuGame is 0, so layers[0] shows.
/// </summary>
public enum Layer
{
    menuGame,
}
