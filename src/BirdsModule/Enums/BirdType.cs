namespace BirdsModule.Enums
{
    /// <summary>
    /// Dove is zero, so an unset field defaults to a plain bird.
    /// </summary>
    public enum BirdType
    {
        Dove,
        Timer,
        Coins
    }
}
