/*
 * Implements the UI facade's button-click sound call, which does nothing for any sound ID.
 */
using UnityEngine;
using COW;

namespace COW
{
internal class UIGlobalCOWImpl : UIGlobalFacadeInterface
{
    public void PlayButtonClickSound(int soundID)
    {
        if (soundID < 0)
        {
            return;
        }
    }
}
}
