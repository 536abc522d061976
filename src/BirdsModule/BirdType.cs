namespace BirdsModule
{
    /// <summary>
    /// Bird is zero, so an unset field defaults to a plain bird.
    /// </summary>
    public enum BirdType
    {
        Bird,
        Timer,
        Coins
    }
}
