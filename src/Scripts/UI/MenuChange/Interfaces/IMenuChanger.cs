namespace Scripts.UI.MenuChange.Interfaces
{
    /// <summary>
    /// Marks the object that switches the game's menus (MenuController). Nothing is called
    /// through it.
    /// </summary>
    public interface IMenuChanger
    {
    }
}
