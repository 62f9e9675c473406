// Stand-in for the game's Player: only the adrenaline members that the mod patches. No drain loop,
// trinkets or anything else of the game.
public class Player
{
    // Seconds a gain holds the meter before it starts to drain.
    public const float AdrenalineDrainDelay = 3f;

    public float m_adrenaline;
    public float m_maxAdrenaline = 100f;
    public float m_adrenalineDegenTimer;

    public void AddAdrenaline(float v)
    {
        m_adrenaline = Math.Clamp(m_adrenaline + v, 0f, GetMaxAdrenaline());
        if (v > 0f)
        {
            m_adrenalineDegenTimer = AdrenalineDrainDelay;
        }
    }

    public float GetMaxAdrenaline()
    {
        return m_maxAdrenaline;
    }
}
