/*
 * Entry point: creates a Main, calls Run, and disposes it afterward, even if Run throws.
 */
namespace ConqueringOneself {
    static class Program {
        private static void Main(string[] args) {
            using (var game = new Main())
                game.Run();
        }
    }
}
