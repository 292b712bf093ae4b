using UnityEngine;

/// <summary>
/// Starts the game: builds the scene, sets it active so that every Awake runs, and hands over to
/// the player loop.
/// </summary>
public static class Program {

    public static void Main() {
        Scene.Build().SetActive(true);
        PlayerLoop.Run();
    }
}
