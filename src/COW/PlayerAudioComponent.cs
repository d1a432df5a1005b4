/*
 * Plays player sounds. The local player's sounds play in 2D, while other players' sounds play in
 * 3D only within a squared radius of the local player. Init must run first; it reads that radius
 * from the game config only for non-local players.
 */
using UnityEngine;
using SolneZa;

namespace COW {
public class PlayerAudioComponent : MonoBehaviour {
    private Player m_Player;

    private float m_fSoundRadiusSqr;

    public void Init(Player owner) {
        m_Player = owner;

        if (!m_Player.IsLocalPlayer()) {
            m_fSoundRadiusSqr = GameFacade.GetGameConfig().SoundRadiusSqr;
        }
    }

    public void PlayStepSound(int i)
	{
		PlayAshot(ResourceIDDef.SOUND_FOOTSTEP, 0.5f);
	}

	public void PlayAshot(SolneZa.ResourceID id, float volume = 1f)
	{
		if (m_Player.IsLocalPlayer()) {
			AudioManager.instance.PlayOneShot(id, volume);
		} else {
			// Squared distances are compared without a square root; for example, a value of 400
			// limits sounds to 20 units.
			if (GameFacade.CurrentLocalPlayer() == null || (m_Player.Position - GameFacade.CurrentLocalPlayer().Position).sqrMagnitude > m_fSoundRadiusSqr)
				return;
			AudioManager.instance.Play3DShot(id, transform.position);
		}
	}

}
}
