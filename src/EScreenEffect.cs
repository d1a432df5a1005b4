/// <summary>
/// Full-screen effects the follow camera plays; Max counts them.
/// </summary>
public enum EScreenEffect
{
    OnDamaged = 0,
    CountDown,

    Max,
}
