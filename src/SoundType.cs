/// <summary>
/// 声音的类别; SoundHelper plays each on its own channel.
/// </summary>
public enum SoundType
{
    uiSound = 0,
    deskSound = 1,
    effectSound = 2,
    playerSound = 3,
    pokerSound = 4,
    chatSound = 5
}
