// Stand-in for the game's script API (GTA.Input): reads this frame's input from the world in memory.
namespace GTA.Input
{
    public enum ControlType { Player = 0, PlayerControl = 0 }

    public enum ControlAction { Context = 51 }

    public static class Controls
    {
        public static bool IsDisabledControlJustPressed(ControlType type, ControlAction control) =>
            WorldState.Current.JustPressed.Contains((int)control);

        /// <summary>Disabling only stops the game acting on input; the disabled reads still see it.</summary>
        public static void DisableAllControlActionsThisFrame(ControlType type) { }
    }
}
