
namespace MidaRo.DelusReach
{
    /// <summary>
    /// The game object is disposed when Run returns, because the using block releases its graphics
    /// resources on exit.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
