namespace Level4
{
    /// <summary>
    /// Adds nothing to BaseGameUIController. It gives LevelPageManager a level-4 type to fetch with
    /// GetComponent.
    /// </summary>
    public class GameUIController : BaseGameUIController
    {
    }
}
