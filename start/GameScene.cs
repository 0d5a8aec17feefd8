public static class GameScene
{
    public static bool Cheats;

    public static void Build() { }
}
