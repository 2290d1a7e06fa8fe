namespace TaldaRio
{
    /// <summary>
    /// The player's client of the game servers.
    /// </summary>
    public class GameClient : PersistentSingleton<GameClient, ShowInHierarchyNoSpawn>
    {
        /// <summary>
        /// Id of this game among the maker's games.
        /// </summary>
        public int IdVideoGame;
    }
}
