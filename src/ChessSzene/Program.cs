/*
 * Entry point: creates the game, runs its loop and disposes it on exit.
 */
namespace ChessSzene
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (DrawingSceneGame game = new DrawingSceneGame())
            {
                game.Run();
            }
        }
    }
}
