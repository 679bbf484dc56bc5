/// <summary>
/// Indexes into CutsceneManager.cutscenes.
/// </summary>
public enum CutsceneEnum
{
    DISCO,
    LIGHTNING,
    UFO,
    WHIRL,
    SPLAT,
    INVADER,
    CROSSY,
}
