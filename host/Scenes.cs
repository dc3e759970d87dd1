// The scenes, built in code as the editor holds them, registered with the engine by name.
public static class Scenes
{
    public static void Register()
    {
        UnityEngine.Engine.RegisterScene("Menu", MenuScene.Build);
        UnityEngine.Engine.RegisterScene("Game", GameScene.Build);
    }
}
